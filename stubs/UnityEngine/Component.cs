// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Components reach their GameObject's tag, components and hierarchy through mGameObject, and
    /// MonoBehaviour hands coroutines and Invoke timers to Host.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }

        public Transform transform { get { return mGameObject != null ? mGameObject.mTransform : null; } }

        public override string name
        {
            get { return mGameObject != null ? mGameObject.name : base.name; }
            set { if (mGameObject != null) mGameObject.name = value; else base.name = value; }
        }

        /// <summary>
        /// A tag that is not defined just gives false here, whereas Unity also logs an error for
        /// it.
        /// </summary>
        public bool CompareTag(string t) { return mGameObject.tag == t; }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }

        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Depth first, self included; only active objects unless includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new System.Collections.Generic.List<T>();
            Collect(transform, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, System.Collections.Generic.List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            result.AddRange(t.gameObject.GetComponents<T>());
            for (int i = 0; i < t.childCount; i++)
                Collect(t.GetChild(i), includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Host.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && mGameObject != null && mGameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mEnabledCalled;
        [NonSerialized] internal bool mStarted;

        public MonoBehaviour() { }

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName, value);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return StartCoroutine((IEnumerator)m.Invoke(this, args));
        }

        public void StopAllCoroutines() { Host.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time)
        {
            Host.sTimers.Add(new Host.Timer { due = Time.time + time, owner = this, method = methodName, action = () => Host.Call(this, methodName, null) });
        }

        public void CancelInvoke(string methodName) { Host.sTimers.RemoveAll(t => t.owner == this && t.method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
