/*
 * Abstract singleton base for AR back ends. Input code reaches the current back end through the
 * shared instance to ask about tracking and to pass taps and drags. Subclasses supply that
 * behaviour and may extend the virtual Start and Update.
 */
using UnityEngine;
using Utils;

namespace Jalnetro.AR
{
    public abstract class ARAdapter : MonoSingleton<ARAdapter>
    {
        protected ARAdapter() { }

        public abstract bool IsTracking();
        public abstract void OnClick(Vector2 position);
        public abstract void OnDragStart();
        public abstract void OnDrag(Vector2 deltaPosition);
        public abstract void OnDragEnd();

        protected virtual void Start()
        {

        }

        protected virtual void Update()
        {

        }

        public bool stopRestart;

        /// <summary>
        /// Regaining focus with stopRestart set clears the flag, so it covers only one regain.
        /// Losing focus returns early and leaves the flag unchanged.
        /// </summary>
        protected virtual void OnFocusChanged(bool focus)
        {
            Debug.Log("ARAdapter::OnFocusChanged invoked, focus : " + focus + ", stopRestart : " + stopRestart);
            if (!focus)
                return;
            if (stopRestart)
                stopRestart = false;

            else
            {

            }
        }
    }
}
