/*
 * Assembles an avatar from feature descriptions and routes per-part asset and colour changes to
 * FeatureUpdater components looked up by AssetType. Start builds that lookup and sets an outline
 * width on every child SkinnedMeshRenderer's shared material. Assemble is a coroutine: it waits
 * one frame, applies every feature that has an asset ID, takes the head's colour as skin colour,
 * then marks the character ready. Awake wires onSkinColorUpdate to write the skin colour into the
 * body material. Changes made on the static user character are also recorded in CharacterProfile.
 */
using Jalnetro.Resources;
using System.Collections.Generic;
using UnityEngine;

namespace Jalnetro.Characters
{
    public class Character : MonoBehaviour
    {
        /// <summary>
        /// Scaled by the parent's x scale. Example: under a parent scaled 60, the width is 0.004 ×
        /// 60 = 0.24.
        /// </summary>
        public const float DEFAULT_OUTLINE = 0.004f;

        public int index;
        public FeatureDesc[] features;
        public CharacterAnimationPlayer animationPlayer;
        public UnityEngine.Events.UnityEvent onSkinColorUpdate;
        /// <summary>
        /// KudanAdapter measures the camera distance to this point for its clip planes when this is
        /// the user character.
        /// </summary>
        public Transform characterCenter;

        [SerializeField]
        protected Color mSkinColor;
        [SerializeField]
        protected SkinnedMeshRenderer body;
        [SerializeField]
        public FeatureUpdater[] featureUpdaters;


        public Texture2D BodyDefultTexture2D;

        public bool ready { get; private set; }
        public float outlineWidth
        {
            get
            {
                float s = 1.0f;
                if (transform.parent != null)
                {
                    s = transform.parent.localScale.x;
                }
                return DEFAULT_OUTLINE * s;
            }
        }
        public Color skinColor
        {
            get
            {
                return mSkinColor;
            }
            set
            {
                mSkinColor = value;
                // Invoking the event reaches OnSkinColorUpdate through the listener added in
                // Awake, along with any listeners set elsewhere.
                onSkinColorUpdate.Invoke();
            }
        }

        public static Character user;

        /// <summary>
        /// Built in Start, so UpdateAsset, UpdateColor and Assemble need Start to have run first.
        /// Two updaters for the same part make Dictionary.Add throw.
        /// </summary>
        protected Dictionary<AssetType, FeatureUpdater> mPartsLookup;

        protected virtual void Awake()
        {
            onSkinColorUpdate.AddListener(OnSkinColorUpdate);
        }

        protected virtual void Start()
        {
            if (body == null)
            {
                Debug.LogError("Body mesh is missing!");
            }
            if (animationPlayer == null)
            {
                Debug.LogError("Character animation player is missing!");
            }
            if (featureUpdaters == null || featureUpdaters.Length == 0)
            {
                Debug.LogError("Parts is empty!");
            }
            if (characterCenter == null)
            {
                Debug.LogError("Character center is missing!");
            }

            mPartsLookup = new Dictionary<AssetType, FeatureUpdater>();
            foreach (var item in featureUpdaters)
            {
                if (item != null)
                {
                    mPartsLookup.Add(item.part, item);
                }
                else
                {
                    Debug.LogWarning("Feature is null, Character : " + name);
                }
            }

            var smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var item in smrs)
            {
                // Shared materials are set, so every renderer using the same material gets this
                // outline width.
                item.sharedMaterial.SetFloat("_Outline", outlineWidth);
            }
        }

        protected System.Collections.IEnumerator Assemble()
        {
            yield return null;
            if (features == null)
            {
                Debug.LogError("Features is empty");
                yield break;
            }

            foreach (var item in features)
            {
                // Features with a null or empty asset ID are skipped, including their colour.
                if (!string.IsNullOrEmpty(item.assetID))
                {
                    UpdateAsset(item.part, item.assetID);
                    if (item.part == AssetType.head)
                    {
                        // The head's colour becomes the skin colour and is written to the body
                        // material at once, without raising the event.
                        mSkinColor = item.color;
                        OnSkinColorUpdate();
                    }
                }
            }
            ready = true;
            transform.localScale = Vector3.one;
            // After assembly the scale is reset to one, and the event is raised so all skin-colour
            // listeners see the final colour.
            onSkinColorUpdate.Invoke();
            Debug.Log("Assemble character complete, name : " + this.name);
        }

        public CharacterAnimationPlayer CreateAnimationPlayer()
        {
            return Instantiate(animationPlayer);
        }

        public bool UpdateAsset(AssetType part, string assetID)
        {
            bool v = false;
            // The profile is updated before the updater lookup, so it records the change even when
            // no updater exists for the part.
            if (this == Character.user)
            {
                CharacterProfile.instance.UpdateSelectedFeature(part, assetID);
            }
            Debug.Log("UpdateAsset+++++++++");
            FeatureUpdater updater = null;
            if (mPartsLookup.TryGetValue(part, out updater))
            {

                v = updater.UpdateAsset(part, assetID);
            }
            else
            {
                Debug.LogError("Specified feature updater has not been found : " + part.ToString());
            }
            return v;
        }

        public bool UpdateColor(AssetType part, Color color)
        {
            bool v = false;
            if (this == Character.user)
            {
                CharacterProfile.instance.UpdateSelectedFeature(part, color);
            }
            FeatureUpdater updater = null;
            if (mPartsLookup.TryGetValue(part, out updater))
            {
                // The Unity object check also treats a destroyed updater as missing.
                if (updater)
                {
                    v = updater.UpdateColor(color);
                }
                else {
                    Debug.Log("updater is null");
                }
            }
            else
            {
                Debug.LogError("Specified feature updater has not been found : " + part.ToString());
            }
            return v;
        }

        protected void OnSkinColorUpdate()
        {
            // Writes to the shared body material, so other characters using the same material
            // change too.
            body.sharedMaterial.SetColor("_Color", skinColor);
        }
        /// <summary>
        /// 修改肤色
        /// </summary>
        /// <param name="myskiColor"></param>
        public void ChangSkinColor(Color myskiColor)
        {
            // Sets the material directly, bypassing mSkinColor and the event, so skinColor still
            // returns the old value.
            body.sharedMaterial.SetColor("_Color", myskiColor);
        }

        /// <summary>
        /// 更换人的衣服颜色
        /// </summary>
        /// <param name="bodyColor"></param>
        public void UpdataBodyColor(Color bodyColor)
        {
            // Sets the main colour on the same shared body material that skin colour is written
            // to.
            body.sharedMaterial.color = bodyColor;
        }
    }
}
