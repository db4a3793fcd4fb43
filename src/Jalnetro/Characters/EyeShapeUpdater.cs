/*
 * Swaps the eye shape model under this object and carries the animation time over to the new
 * model. A new model comes from the base class's load path (OnLoadComplete) or straight from an
 * asset bundle (UpdateMesh). Both paths instantiate the asset's model, copy the old Animation's
 * playback time onto the new one, and replace the cached eyeShapeAnimation. OnLoadComplete then
 * raises onAssetUpdated, which the makeup and eyelash updaters listen to so they can re-apply
 * their textures to the new mesh. On the bundle path, skin colour reaches the eye material through
 * UpdateNewColor.
 */
namespace Jalnetro.Characters
{
    using UnityEngine;
    using UnityEngine.Events;
    using Utils.AssetManagement;
    using Jalnetro.Resources;
    using System.Collections.Generic;

    public class EyeShapeUpdater : FeatureUpdater
    {

        /// <summary>
        /// Set by both load paths, and read by EyeMakeupUpdater to pick a texture by its index; it
        /// becomes null when a loaded asset is of another type.
        /// </summary>
        public EyeShapeAsset eyeShapeAsset {get; private set;}

        private AssetBundle lastMeshAb = null;
        private GameObject lastGameObject = null;
        [SerializeField]
        private bool updateMaterials = true;
        private GameObject oldEyeShapeObj =null;
        public UnityEvent onAssetUpdated;

        private Animation _eyeShapeAnim = null;
        /// <summary>
        /// Found lazily as the first Animation among this object and its children, and replaced
        /// when a new model is installed.
        /// </summary>
        public  Animation eyeShapeAnimation{
            get
            {
                if(_eyeShapeAnim == null)
                {
                    _eyeShapeAnim = GetComponentInChildren<Animation>();
                }
                return _eyeShapeAnim;
            }
            set
            {
                _eyeShapeAnim = value;
            }
        }
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            // part is fixed here, whatever value the inspector holds.
            part = AssetType.eyeshape;
            var character = GetComponentInParent<Character>();
            // Requires a Character on this object or one of its parents.
            character.onSkinColorUpdate.AddListener(OnSkinColorUpdate);
            // The first child is taken as the eye model present at start-up, which UpdateMesh
            // destroys before it installs a bundle model.
            oldEyeShapeObj = transform.gameObject.transform.GetChild(0).gameObject;
        }

        /// <summary>
        /// Reports the colour as applied without changing anything; the bundle path sets colour
        /// through UpdateNewColor instead.
        /// </summary>
        public override bool UpdateColor(Color color)
        {
            return true;
        }


        private void UpdateNewColor(Color color)
        {
            var eyeshape = GetMeshWithName(); ;
            if (eyeshape != null)
            {
                // Sets the main colour on this renderer's own material copy only.
                eyeshape.sharedMaterial.color = color;
            }
            else
            {
                Debug.LogError("Eye shape mesh is missing!");
            }
        }

        protected override void OnLoadComplete(LoadTask sender, bool success)
        {
            if (!success)
            {
                // The base handler runs on every exit path, and on success it runs after this
                // class's own work.
                base.OnLoadComplete(sender, success);
                return;
            }
            eyeShapeAsset = sender.instance as EyeShapeAsset;
            if (eyeShapeAsset == null)
            {
                Debug.LogError("Asset is not EyeShapeAsset, ID : " + sender.assetMetaData.ID);
                base.OnLoadComplete(sender, success);
                return;
            }

            GameObject model = Instantiate(eyeShapeAsset.model);

            if (model != null)
            {
                var animation = model.GetComponent<Animation>();
                if(animation == null)
                {
                    Debug.LogError("No Animator component on " + model.name);
                    Destroy(model);
                    base.OnLoadComplete(sender, success);
                    return;
                }
                // Copying the playback time first lets the new eyes continue from the same pose
                // instead of restarting.
                SyncAnimation(eyeShapeAnimation, animation);
                // Destroy only takes effect later, so the old model is detached first; otherwise
                // listeners of onAssetUpdated, which search the children, would still find its
                // renderers.
                eyeShapeAnimation.transform.SetParent(null, false);
                Destroy(eyeShapeAnimation.gameObject);
                // Passing false keeps the prefab's local pose relative to this object.
                model.transform.SetParent(transform, false);

                eyeShapeAnimation = animation;
                // The event is raised only after the new model is parented, so listeners find its
                // renderers.
                onAssetUpdated.Invoke();
            }
            else
            {
                Debug.LogError("No game object on asset " +sender.instance.name);
            }
            updating = false;
            base.OnLoadComplete(sender, success);
        }

        private void OnSkinColorUpdate()
        {
        }
        /// <summary>
        /// Gives every Jalnetro/Eye renderer its own copy of its material (once) and returns the
        /// last match, or null when none match.
        /// </summary>
        private SkinnedMeshRenderer GetMeshWithName()
        {
            SkinnedMeshRenderer eyeshape = null;
            SkinnedMeshRenderer[] eyechapes = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var renderer in eyechapes)
            {
                Debug.Log("meshName=====" + renderer.name);
                if (renderer.sharedMaterial != null
                    && renderer.sharedMaterial.shader.name.Equals("Jalnetro/Eye"))
                {
                    // Make the material become an instance
                    Material material = renderer.material;
                    // Assigning the copy back keeps colour writes on this renderer rather than on
                    // the shared material asset.
                    renderer.sharedMaterial = material;
                    
                    eyeshape = renderer;

                }
            }
            return eyeshape;
        }


        private void SyncAnimation(Animation oldAnim, Animation newAnim)
        {
            if(oldAnim == null || oldAnim.clip == null)
            {
                return;
            }
            // Each state is looked up by its default clip's name; for example, if the old state is
            // at 0.8 s, the new one is set to 0.8 s. The new model therefore needs a default clip
            // too.
            var currentState = oldAnim[oldAnim.clip.name];
            var newState = newAnim[newAnim.clip.name];
            newState.time = currentState.time;
        }
        public void UpdateMesh(string filePath, string ab_name, List<Dictionary<string, AssetBundle>> assetBundlelist, Color skinColor)
        {
            // The start-up model is removed first; once it is destroyed, Unity's null check on the
            // field is false, so this runs only once.
            if (oldEyeShapeObj)
            {
                oldEyeShapeObj.SetActive(false);
                DestroyImmediate(oldEyeShapeObj, true);
            }
            // The previous bundle model is removed at once, so only one eye model sits under this
            // object.
            if (lastGameObject != null)
            {
                DestroyImmediate(lastGameObject, true);
                Debug.LogError("卸载脸型资源");
            }
            AssetBundle ab;
            ab = Help.getAssetBundle(ab_name, filePath);

            if (ab == null)
            {
                return;
            }
            // As with the makeup and eyelash bundles, the asset is loaded under the bundle's own
            // name.
            eyeShapeAsset = ab.LoadAsset(ab_name) as EyeShapeAsset;
            GameObject obj = Instantiate(eyeShapeAsset.model);
            obj.transform.parent = this.transform;
            // The local transform is reset so the model sits exactly on this object.
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.transform.localScale = new Vector3(1, 1, 1);
            if (obj != null)
            {
                lastMeshAb = ab;
                lastGameObject = obj;
                var animation = obj.GetComponent<Animation>();
                if(animation == null)
                {
                    Debug.LogError("No Animator component on " + obj.name);
                    return;
                }
                SyncAnimation(eyeShapeAnimation, animation);
                Debug.Log("eyeShapeAnimation.transform=="+ eyeShapeAnimation.transform);
                // The new model's Animation is cached as the source for the next swap.
                eyeShapeAnimation = animation;

                // Colour is set after the new model is in place, so GetMeshWithName finds the new
                // eye renderer and not the destroyed one.
                UpdateNewColor(skinColor);
            }
            // This path does not raise onAssetUpdated, so listeners do not re-apply their textures
            // here.
            updating = false;
        }

    }
}
