using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Scene singleton base. The first instance to wake is the one; one asked for before any has
    /// woken is looked up in the scene. A later duplicate is destroyed. A subclass whose T is
    /// another class (e.g. DoubleScenarioPlayer : MonoSingleton&lt;ScenarioPlayer&gt;) is neither
    /// registered nor destroyed.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T sInstance;

        /// <summary>
        /// Once the registered instance is destroyed, a live one is looked up again.
        /// </summary>
        public static T instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = FindObjectOfType<T>();
                }
                return sInstance;
            }
        }

        protected virtual void Awake()
        {
            T self = this as T;
            if (self == null)
            {
                return;
            }

            if (sInstance == null)
            {
                sInstance = self;
            }
            else if (sInstance != self)
            {
                Debug.LogWarning("Duplicate " + typeof(T).Name + " destroyed : " + name);
                Destroy(this);
            }
        }
    }
}
