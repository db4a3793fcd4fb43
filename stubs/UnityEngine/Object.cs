// Stand-in for the Unity engine: the base object with Unity's null semantics, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Destroyed objects compare as null, Destroy queues objects on Host's pending list or timers,
    /// and Instantiate goes through Cloner.
    /// </summary>
    public class Object
    {
        private static int sNextId;

        [NonSerialized] internal int mId = NextId();
        [NonSerialized] internal bool mDestroyed;
        [NonSerialized] internal bool mPendingDestroy;
        [NonSerialized] private string mName;

        public virtual string name
        {
            get { return mName; }
            set { mName = value; }
        }

        internal static int NextId() { return ++sNextId; }

        /// <summary>Destroyed objects compare equal to null, as in Unity.</summary>
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return mId; }

        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        /// <summary>Deferred to the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.mPendingDestroy) return;
            obj.mPendingDestroy = true;
            Host.sPendingDestroy.Add(obj);
        }

        public static void Destroy(Object obj, float t)
        {
            if (t <= 0) { Destroy(obj); return; }
            Host.sTimers.Add(new Host.Timer { due = Time.time + t, action = () => Destroy(obj) });
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is ignored and the object is destroyed at once, where Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Host.DestroyNow(obj);
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Cloner.Clone(original, null, false);
            Transform t = clone is GameObject go ? go.transform : (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        /// <summary>The root object stays when another scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // This marks the root of any object it is given; Unity applies DontDestroyOnLoad only
            // to root objects and warns otherwise.
            if (go != null) go.transform.root.gameObject.mDontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        /// <summary>Components on active scene objects (not prefab assets).</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in GameObject.sAll.ToArray())
            {
                if (go.mDestroyed || !go.inScene || !go.activeInHierarchy) continue;
                if (go is T t) result.Add(t);
                foreach (Component c in go.mComponents)
                    if (c is T tc && !c.mDestroyed) result.Add(tc);
            }
            return result.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>
        /// Unlike Unity, no Awake or OnEnable is called on the new instance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
