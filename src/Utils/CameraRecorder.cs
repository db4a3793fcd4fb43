using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Sits on a scenario's record camera and turns single renders into PNG frames. Init must run
    /// before GetEncodedPNG.
    /// </summary>
    public class CameraRecorder : MonoBehaviour
    {
        private Camera mCamera;
        private RenderTexture mRenderTexture;
        private Texture2D mFrame;

        /// <summary>
        /// Makes the camera render into a RenderTexture of this size. A second call replaces the
        /// textures of the first.
        /// </summary>
        public void Init(int width, int height)
        {
            if (mRenderTexture != null)
            {
                Destroy(mRenderTexture);
                Destroy(mFrame);
            }
            mCamera = GetComponent<Camera>();
            mRenderTexture = new RenderTexture(width, height, 24);
            mFrame = new Texture2D(width, height, TextureFormat.RGB24, false);
            mCamera.targetTexture = mRenderTexture;
        }

        /// <summary>
        /// Renders the camera now and returns that frame as PNG bytes.
        /// </summary>
        public byte[] GetEncodedPNG()
        {
            mCamera.Render();

            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = mRenderTexture;
            mFrame.ReadPixels(new Rect(0, 0, mRenderTexture.width, mRenderTexture.height), 0, 0, false);
            mFrame.Apply();
            RenderTexture.active = previous;

            return mFrame.EncodeToPNG();
        }
    }
}
