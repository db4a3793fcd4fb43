/*
 * Base for components that change one character feature. UpdateAsset asks ResourceManager for an
 * asset by ID and, when the returned task already reports success, calls the overridable
 * OnLoadComplete at once. Subclasses take the loaded asset there and clear updating when they
 * finish.
 */
namespace Jalnetro.Characters
{
    using Jalnetro.Resources;
    using UnityEngine;
    using Utils.AssetManagement;
    [System.Serializable]
    public abstract class FeatureUpdater : MonoBehaviour
    {

        public AssetType part;

        /// <summary>
        /// Returns whether the colour was applied.
        /// </summary>
        public abstract bool UpdateColor(Color color);

        protected LoadTask currentTask = null;

        public bool updating
        {
            get;
            protected set;
        }

        private SkinnedMeshRenderer _meshRenderer = null;
        /// <summary>
        /// Cached after the first lookup; a null result is looked up again on the next access.
        /// </summary>
        protected virtual SkinnedMeshRenderer mMeshRenderer
        {
            get
            {
                if(_meshRenderer == null)
                {
                    _meshRenderer = GetComponent<SkinnedMeshRenderer>();
                }
                return _meshRenderer;
            }
        }
        protected virtual void Start()
        {
        }

        public virtual bool UpdateAsset(AssetType part, string assetID)
        {
            /// Create new load task
            updating = true;
            var task = ResourceManager.instance.LoadAsset(assetID);
            if (task == null)
            {
                Debug.LogError("Create load task failed");
                return false;
            }
            /// Check if asset already loaded, invoke handler directly
            if (task.success)
            {
                // A task that has not succeeded yet is treated as a failure, and OnLoadComplete is
                // not called for it.
                OnLoadComplete(task, success: true);
            }
            else
            {
                Debug.LogError("Load asset failed, asset ID : " + assetID);
            }
                return task.success;
        }

        protected virtual void OnLoadComplete(LoadTask sender, bool success)
        {
        }
    }
}
