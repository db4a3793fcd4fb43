/*
 * Debug AR back end that always reports tracking and ignores taps and drags. Each frame it fits
 * its camera's near and far clip planes around the user's character centre.
 */
using Jalnetro.Characters;
using UnityEngine;

namespace Jalnetro.AR
{
    public class ARDebugAdapter : ARAdapter
    {
        const float CAMERA_MIN_DISTANCE = 0.01f;
        Camera mCamera;

        public float CAMERA_CLIP_OFFSET = 1.5f;

        protected override void Start()
        {
            base.Start();
            mCamera = GetComponent<Camera>();
            if (mCamera == null)
            {
                Debug.LogError("Camera is missing!");
            }
        }

        protected override void Update()
        {
            base.Update();
            float distance = (transform.position - Character.user.characterCenter.position).magnitude;
            // The clip window spans CAMERA_CLIP_OFFSET, scaled by the controller's X scale, on
            // each side of the character centre. For example, distance 3, offset 1.5 and scale 2
            // give far 6 and near 0. The near plane is then raised to 0.01 so it stays positive.
            float farClipPlane = distance + CAMERA_CLIP_OFFSET * Utils.MonoSingleton<CharacterController>.instance.transform.localScale.x;
            float nearClipPlane = distance - CAMERA_CLIP_OFFSET * Utils.MonoSingleton<CharacterController>.instance.transform.localScale.x;
            nearClipPlane = nearClipPlane < CAMERA_MIN_DISTANCE ? CAMERA_MIN_DISTANCE : nearClipPlane;
            mCamera.nearClipPlane = nearClipPlane;
            mCamera.farClipPlane = farClipPlane;
        }

        public override bool IsTracking()
        {
            return true;
        }

        public override void OnClick(Vector2 position)
        {
            
        }

        public override void OnDrag(Vector2 deltaPosition)
        {

        }

        public override void OnDragEnd()
        {

        }

        public override void OnDragStart()
        {

        }
    }
}
