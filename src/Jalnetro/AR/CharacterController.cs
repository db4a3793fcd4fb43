/*
 * Turns EasyTouch gestures into AR input and into transforms of the object that holds the user's
 * character. Taps, and drags on the character's centre, go to the current ARAdapter, while twists
 * rotate this object and pinches scale it. Start subscribes the handlers, spawns the user and
 * parents it here, and OnDestroy unsubscribes the same six handlers. Every handler returns early
 * while blockInput is set, and a drag in progress makes twist and pinch do nothing.
 */
using EasyTouch = HedgehogTeam.EasyTouch.EasyTouch;
using Gesture = HedgehogTeam.EasyTouch.Gesture;
using UnityEngine;
using System.Collections.Generic;

namespace Jalnetro.AR
{
    using Characters;
    using Utils;

    public class CharacterController : MonoSingleton<CharacterController>
    {
        [SerializeField]
        float minScale = .3f;

        [SerializeField]
        float maxScale = 5f;

        [SerializeField]
        float rotateSpeed = 2.5f;

        [SerializeField]
        float scaleSpeed = .0028571428f;

        /// <summary>
        /// Running sum of every twist rotation applied around world Y, with the same sign as the
        /// applied rotation.
        /// </summary>
        public float rotationOffsetY { get; private set; }

        /// <summary>
        /// A non-empty list blocks taps only; drags, twists and pinches check blockInput alone.
        /// </summary>
        [HideInInspector]
        public List<Component> inputBlockers = new List<Component>();

        /// <summary>
        /// Uniform scale read once in Start. The pinch step and both pinch limits are multiples of
        /// it.
        /// </summary>
        float initScale;

        void Start()
        {
            initScale = transform.localScale.x;

            EasyTouch.On_SimpleTap += On_SimpleTap;
            EasyTouch.On_Twist += On_Twist;
            EasyTouch.On_Pinch += On_Pinch;
            EasyTouch.On_DragStart += On_DragStart;
            EasyTouch.On_Drag += On_Drag;
            EasyTouch.On_DragEnd += On_DragEnd;

            CharacterSpawner.instance.CreateUser();

            // worldPositionStays false keeps the character's local transform, so it takes on this
            // object's rotation and scale.
            Character.user.transform.SetParent(transform, false);
        }

        void Update()
        {
            
        }

        void OnDestroy()
        {
            EasyTouch.On_SimpleTap -= On_SimpleTap;
            EasyTouch.On_Twist -= On_Twist;
            EasyTouch.On_Pinch -= On_Pinch;
            EasyTouch.On_DragStart -= On_DragStart;
            EasyTouch.On_Drag -= On_Drag;
            EasyTouch.On_DragEnd -= On_DragEnd;
        }

        /// <summary>
        /// Set by a drag on the character centre and cleared by a tap or drag end. While true,
        /// twist and pinch are ignored.
        /// </summary>
        bool isDragging;

        public bool blockInput;

        void On_SimpleTap(Gesture gesture)
        {
            if (blockInput)
                return;
            if (inputBlockers.Count > 0)
                return;
            isDragging = false;
            ARAdapter.instance.OnClick(gesture.position);
        }

        void On_DragStart(Gesture gesture)
        {
            if (blockInput)
                return;
            if (gesture.pickedObject == Character.user.characterCenter.gameObject)
            {
                isDragging = true;
                ARAdapter.instance.OnDragStart();
            }
        }

        void On_Drag(Gesture gesture)
        {
            if (blockInput)
                return;
            if (gesture.pickedObject == Character.user.characterCenter.gameObject)
            {
                // A second finger turns the flag off. A later twist or pinch is then no longer
                // suppressed, and the adapter's OnDragEnd is skipped unless a one-finger drag
                // resumes.
                isDragging = gesture.touchCount == 1;
                if (isDragging)
                    ARAdapter.instance.OnDrag(gesture.deltaPosition);
            }
        }

        void On_DragEnd(Gesture gesture)
        {
            if (blockInput)
                return;
            if (isDragging)
                ARAdapter.instance.OnDragEnd();

            isDragging = false;
        }

        void On_Twist(Gesture gesture)
        {
            if (blockInput)
                return;
            if (isDragging)
                return;

            // Negated, so the object turns opposite to the gesture's twist angle.
            float rotation = -gesture.twistAngle * rotateSpeed;
            rotationOffsetY += rotation;

            transform.Rotate(0f, rotation, 0f, Space.World);
        }

        void On_Pinch(Gesture gesture)
        {
            if (blockInput)
                return;
            if (isDragging)
                return;

            // The step is proportional to the initial scale. For example, initScale 1, deltaPinch
            // 100 and the default scaleSpeed add about 0.286 to each axis.
            float scale = gesture.deltaPinch * initScale * scaleSpeed;

            transform.localScale += Vector3.one * scale;

            // Only X is checked, since the scale is always set uniformly. With the default limits
            // and initScale 1, the scale stays between 0.3 and 5.
            if (transform.localScale.x < initScale * minScale)
                transform.localScale = Vector3.one * initScale * minScale;

            if (transform.localScale.x > initScale * maxScale)
                transform.localScale = Vector3.one * initScale * maxScale;
        }
    }
}
