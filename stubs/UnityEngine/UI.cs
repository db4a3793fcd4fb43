// Stand-in for the Unity engine: UI components (they keep their values; Toggle and ToggleGroup switch as Unity's do; ScrollRect drags its content as the EventSystem would).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private Color mColor = Color.white;

        public virtual Color color { get { return mColor; } set { mColor = value; } }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        private string mText = "";

        public virtual string text { get { return mText; } set { mText = value; } }
    }

    public class Toggle : MonoBehaviour
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool mIsOn;
        private ToggleGroup mGroup;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Raises onValueChanged when the value changes; on switches the group's other toggles off.</summary>
        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn == value) return;
                mIsOn = value;
                if (mGroup != null && isActiveAndEnabled && (mIsOn || (!mGroup.AnyTogglesOn() && !mGroup.allowSwitchOff)))
                {
                    mIsOn = true;
                    mGroup.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(mIsOn);
            }
        }

        public ToggleGroup group
        {
            get { return mGroup; }
            set
            {
                if (mGroup != null) mGroup.Unregister(this);
                mGroup = value;
                if (mGroup != null && isActiveAndEnabled) mGroup.Register(this);
            }
        }

        private void OnEnable()
        {
            if (mGroup != null) mGroup.Register(this);
        }

        private void OnDisable()
        {
            if (mGroup != null) mGroup.Unregister(this);
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;

        [NonSerialized] private readonly List<Toggle> mToggles = new List<Toggle>();

        internal void Register(Toggle toggle)
        {
            if (!mToggles.Contains(toggle)) mToggles.Add(toggle);
        }

        internal void Unregister(Toggle toggle) { mToggles.Remove(toggle); }

        internal bool AnyTogglesOn() { return mToggles.Exists(t => t.isOn); }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in mToggles.ToArray())
                if (t != toggle) t.isOn = false;
        }
    }

    /// <summary>
    /// With the EventSystem's part, sideways only: a moving touch drags the content with the finger and sends
    /// the object's drag handlers OnDrag with the finger's delta; lifting the finger sends OnEndDrag.
    /// </summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;

        /// <summary>
        /// Here the first touch drives it wherever it is on screen, with no hit test, elasticity or
        /// inertia; Unity's ScrollRect reacts only to drags that begin over it.
        /// </summary>
        private void Update()
        {
            if (Input.touchCount == 0) return;
            Touch touch = Input.GetTouch(0);
            var data = new PointerEventData { position = touch.position, delta = touch.deltaPosition };
            if (touch.phase == TouchPhase.Moved)
            {
                content.localPosition += new Vector3(touch.deltaPosition.x, 0, 0);
                foreach (IDragHandler handler in GetComponents<IDragHandler>()) handler.OnDrag(data);
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                foreach (IEndDragHandler handler in GetComponents<IEndDragHandler>()) handler.OnEndDrag(data);
            }
        }
    }

    /// <summary>
    /// Layout groups here only hold their settings and never arrange children, unlike Unity's.
    /// </summary>
    public abstract class LayoutGroup : MonoBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }
}
