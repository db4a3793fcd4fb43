// Stand-in for the Unity engine: Transform hierarchy with local and world position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;
        [NonSerialized] private Transform mParent;
        [NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();

        internal void CopyFrom(Transform o)
        {
            m_LocalPosition = o.m_LocalPosition;
            m_LocalRotation = o.m_LocalRotation;
            m_LocalScale = o.m_LocalScale;
            mParent = o.mParent;
            mChildren.AddRange(o.mChildren);
            foreach (Transform c in mChildren) c.mParent = this;
            if (mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(o)] = this;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? m_LocalRotation : mParent.rotation * m_LocalRotation; }
            set { m_LocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return mParent == null ? m_LocalPosition : mParent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 lossyScale
        {
            get { return mParent == null ? m_LocalScale : Vector3.Scale(mParent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>
        /// Points are mapped through position, rotation and a per-axis lossyScale here, where Unity
        /// applies the full local-to-world matrix. The two differ under rotated parents with
        /// non-uniform scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        private static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }

        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 euler, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.magnitude > 1e-5f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.mParent != null) t = t.mParent;
                return t;
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent) return;
            for (Transform a = p; a != null; a = a.mParent)
                if (a == this) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (mParent != null) mParent.mChildren.Remove(this);
            mParent = p;
            if (p != null) p.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Host.ActivationChanged(gameObject, was);
        }

        internal void Unlink()
        {
            if (mParent != null) mParent.mChildren.Remove(this);
            mParent = null;
        }

        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int index) { return mChildren[index]; }

        /// <summary>A direct child by name (inactive ones too), or a path "a/b".</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.mChildren)
                    if (c.name == part && !c.mDestroyed) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// sizeDelta, anchoredPosition, the anchors and the pivot are plain fields here that move
        /// nothing. In Unity's RectTransform they set the rectangle and its localPosition.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }
}
