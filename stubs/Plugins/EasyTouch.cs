// Stand-in for the EasyTouch plug-in: the EasyTouch component (one in the scene, as in Unity) turns the
// touches that Input reports each frame into taps, one-finger drags, and two-finger twists and pinches,
// raised through its static events. Movement is taken from the touches' positions, frame to frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    /// <summary>One recognised gesture.</summary>
    public class Gesture
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public GameObject pickedObject;
        public int touchCount;
        public float twistAngle;
        public float deltaPinch;
    }

    /// <summary>The gesture recogniser; its Update reads Input.touches.</summary>
    public class EasyTouch : MonoBehaviour
    {
        /// <summary>The stand-in has slips priority only: a touch that moves beyond the tolerance is a drag, never a tap.</summary>
        public enum GesturePriority { Slips }

        const float StationaryTolerance = 15f;
        const float MaxTapTime = 1f;

        public static event Action<Gesture> On_SimpleTap;
        public static event Action<Gesture> On_DragStart;
        public static event Action<Gesture> On_Drag;
        public static event Action<Gesture> On_DragEnd;
        public static event Action<Gesture> On_Twist;
        public static event Action<Gesture> On_Pinch;

        static EasyTouch sCurrent;

        class Finger
        {
            public int id;
            public Vector2 start, last, position;
            public float startTime;
            public bool moved, shared;
            public GameObject picked;
        }

        [NonSerialized] List<Finger> mFingers = new List<Finger>();
        [NonSerialized] Finger mDragging;

        public static void SetGesturePriority(GesturePriority priority)
        {
        }

        void Update()
        {
            // Only one recogniser raises the events.
            if (sCurrent != null && sCurrent != this)
                return;
            sCurrent = this;

            Touch[] touches = Input.touches;
            var active = new List<Touch>();
            foreach (Touch t in touches)
            {
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                    active.Add(t);
            }

            foreach (Finger f in mFingers.ToArray())
            {
                if (!active.Exists(t => t.fingerId == f.id))
                {
                    mFingers.Remove(f);
                    Ended(f, touches.Length);
                }
            }

            int known = mFingers.Count;
            foreach (Touch t in active)
            {
                Finger f = mFingers.Find(x => x.id == t.fingerId);
                if (f == null)
                {
                    f = new Finger { id = t.fingerId, start = t.position, position = t.position, startTime = Time.time, picked = Pick(t.position) };
                    mFingers.Add(f);
                }
                f.last = f.position;
                f.position = t.position;
                if (Vector2.Distance(f.start, f.position) > StationaryTolerance)
                    f.moved = true;
            }
            if (mFingers.Count > 1)
            {
                foreach (Finger f in mFingers)
                    f.shared = true;
            }

            if (mDragging == null && mFingers.Count == 1 && mFingers[0].moved && !mFingers[0].shared)
            {
                mDragging = mFingers[0];
                Raise(On_DragStart, mDragging.position, Vector2.zero, mDragging.picked, touches.Length);
            }
            if (mDragging != null && mDragging.position != mDragging.last)
                Raise(On_Drag, mDragging.position, mDragging.position - mDragging.last, mDragging.picked, touches.Length);

            // Two fingers that were both down last frame: turn and spread since then.
            if (mFingers.Count >= 2 && known >= 2)
            {
                Finger a = mFingers[0], b = mFingers[1];
                Vector2 before = b.last - a.last, now = b.position - a.position;
                float twist = Mathf.Atan2(before.x * now.y - before.y * now.x, before.x * now.x + before.y * now.y) * Mathf.Rad2Deg;
                float pinch = now.magnitude - before.magnitude;
                Vector2 middle = (a.position + b.position) / 2f;
                if (twist != 0f)
                    Raise(On_Twist, middle, Vector2.zero, Pick(middle), touches.Length, twist);
                if (pinch != 0f)
                    Raise(On_Pinch, middle, Vector2.zero, Pick(middle), touches.Length, 0f, pinch);
            }
        }

        void Ended(Finger f, int touchCount)
        {
            if (f == mDragging)
            {
                mDragging = null;
                Raise(On_DragEnd, f.position, Vector2.zero, f.picked, touchCount);
            }
            else if (!f.moved && !f.shared && Time.time - f.startTime <= MaxTapTime)
            {
                Raise(On_SimpleTap, f.position, Vector2.zero, f.picked, touchCount);
            }
        }

        static void Raise(Action<Gesture> handler, Vector2 position, Vector2 delta, GameObject picked, int touchCount, float twist = 0f, float pinch = 0f)
        {
            if (handler != null)
                handler(new Gesture { position = position, deltaPosition = delta, pickedObject = picked, touchCount = touchCount, twistAngle = twist, deltaPinch = pinch });
        }

        /// <summary>The object whose collider a ray from Camera.main through the screen point hits first.</summary>
        static GameObject Pick(Vector2 position)
        {
            Camera cam = Camera.main;
            RaycastHit hit;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(position), out hit))
                return hit.collider.gameObject;
            return null;
        }
    }
}
