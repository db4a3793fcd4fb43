// Stand-in for the Unity engine: GameObject with its components and activation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every live GameObject, scene objects and prefab assets, in creation order.</summary>
        internal static readonly List<GameObject> sAll = new List<GameObject>();

        internal Transform mTransform;
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        internal bool mDontDestroy;

        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sAll.Add(this);
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform { get { return mTransform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = mTransform.parent;
                return mActiveSelf && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>False for prefab assets (Host.MakeAsset) and their children.</summary>
        internal bool inScene
        {
            get
            {
                Transform t = mTransform;
                while (t.parent != null) t = t.parent;
                return !t.gameObject.mIsAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            Host.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (type == typeof(RectTransform))
            {
                // RectTransform replaces the Transform, keeping its place in the hierarchy.
                var old = mTransform;
                var rt = new RectTransform();
                rt.CopyFrom(old);
                mComponents.Remove(old);
                old.mDestroyed = true;
                Attach(rt);
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerializedFields(c);
            Attach(c);
            Host.ComponentAdded(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.mGameObject = this;
            if (c is Transform t)
            {
                mTransform = t;
                mComponents.Insert(0, t);
            }
            else
            {
                mComponents.Add(c);
            }
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return mComponents.Where(c => !c.mDestroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return mTransform.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return mTransform.GetComponentInChildren<T>(includeInactive); }

        /// <summary>Active scene objects by name; a path "a/b" walks down from a root named "a".</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in sAll)
            {
                if (go.mDestroyed || !go.inScene || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        /// <summary>Calls the method on every MonoBehaviour of this object, as UnitySendMessage does.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.mDestroyed)
                    received |= Host.Call(mb, methodName, value);
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
