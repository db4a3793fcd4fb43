// Stand-in for the Unity engine: UnityEvent and UnityAction (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { mListeners.Add(call); }

        public void RemoveListener(UnityAction call) { mListeners.Remove(call); }

        public void RemoveAllListeners() { mListeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction a in mListeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

        /// <summary>
        /// Unlike Unity's UnityEvent&lt;T0&gt;, this stub has no RemoveListener or
        /// RemoveAllListeners.
        /// </summary>
        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in mListeners.ToArray()) a(arg0);
        }
    }
}
