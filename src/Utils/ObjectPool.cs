using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Makes scene copies of prefabs. Callers free them with Destroy.
    /// </summary>
    public class ObjectPool : MonoSingleton<ObjectPool>
    {
        /// <summary>
        /// Clones the prefab and returns its T component, or null when the clone has none.
        /// </summary>
        public T Spawn<T>(GameObject prefab) where T : Component
        {
            GameObject go = Instantiate(prefab);
            return go.GetComponent<T>();
        }
    }
}
