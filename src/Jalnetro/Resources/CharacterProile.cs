/*
 * Holds the serializable data for asset extras and the player's character profile.
 * AssetExtraData.Create parses the extra info in a local asset's metadata. AssetManifestExtraData
 * finds feature colors per sex, falling back to a common list, and merges old and new manifest
 * extras. CharacterProfile is a lazily loaded static instance stored as JSON under
 * AssetLoader.assetPath. StartModification takes a snapshot, the Update methods edit the instance,
 * and Save writes the file while CancelModification brings the snapshot back. Static delegates
 * report sex changes, asset changes and saves.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.IO;
using System.Collections.Generic;
using Utils.AssetManagement;
using Utils;

namespace Jalnetro.Resources {
    [Serializable]
    public class AssetExtraData {
        public bool hasCustomColors;
        public Color32[] colors;

        /// <summary>
        /// Returns null and logs when no local metadata exists for the ID; otherwise returns
        /// whatever JsonUtility parses from extraInfo.
        /// </summary>
        public static AssetExtraData Create(string assetID) {
            AssetMetaData metaData = MonoSingleton<AssetLoader>.instance.GetLocalAssetMetaData(assetID);
            if (metaData == null) {
                Debug.LogError("Get AssetMetaData failed, ID : " + assetID);
                return null;
            }

            return JsonUtility.FromJson<AssetExtraData>(metaData.extraInfo);
        }
    }

    [Serializable]
    public class AssetManifestExtraData {
        [Serializable]
        public class FeatureColor {
            public AssetType type;
            public Color32[] colors;
        }

        public string[] assetOrder;
        public FeatureColor[] commonFeatureColors;
        public FeatureColor[] maleFeatureColors;
        public FeatureColor[] femaleFeatureColors;

        /// <summary>
        /// Looks in the list for the given sex first and falls back to the common list when that
        /// yields null or an empty array. For example, a female type missing from
        /// femaleFeatureColors takes its colors from commonFeatureColors.
        /// </summary>
        public Color32[] GetColors(Sex sex, AssetType type) {
            Color32[] colors = null;
            if (sex == Sex.female) {
                colors = GetColors(femaleFeatureColors, type);
            } else {
                colors = GetColors(maleFeatureColors, type);
            }

            if (colors == null || colors.Length == 0) {
                colors = GetColors(commonFeatureColors, type);
            }

            return colors;
        }

        /// <summary>
        /// The first entry of the matching type wins, and the result is null if none matches. The
        /// array must not be null, since foreach over null throws.
        /// </summary>
        private Color32[] GetColors(FeatureColor[] colors, AssetType type) {
            Color32[] result = null;
            foreach (FeatureColor pair in colors) {
                if (pair.type == type) {
                    result = pair.colors;
                    break;
                }
            }
            return result;
        }

        // 更新当前AssetManifest的扩展信息
        public static string UpdateManifestExtra(string oldExtraInfo, string newExtraInfo) {
            AssetManifestExtraData oldExtra = JsonUtility.FromJson<AssetManifestExtraData>(oldExtraInfo);
            AssetManifestExtraData newExtra = JsonUtility.FromJson<AssetManifestExtraData>(newExtraInfo);

            newExtra.commonFeatureColors = UpdateColors(oldExtra.commonFeatureColors, newExtra.commonFeatureColors);
            newExtra.maleFeatureColors = UpdateColors(oldExtra.maleFeatureColors, newExtra.maleFeatureColors);
            newExtra.femaleFeatureColors = UpdateColors(oldExtra.femaleFeatureColors, newExtra.femaleFeatureColors);

            return JsonUtility.ToJson(newExtra);
        }

        /// <summary>
        /// Gives an empty array, never null, when both inputs are null or empty.
        /// </summary>
        private static FeatureColor[] UpdateColors(FeatureColor[] oldColors, FeatureColor[] newColors) {
            List<FeatureColor> colors = new List<FeatureColor>();
            if (oldColors != null && oldColors.Length > 0) {
                foreach (var color in oldColors) {
                    colors.Add(color);
                }
            }

            if (newColors != null && newColors.Length > 0) {
                foreach (var color in newColors) {
                    UpdateColor(colors, color);
                }
            }

            return colors.ToArray();
        }

        /// <summary>
        /// Replaces the colors on the existing entry object in place and stops at the first entry
        /// of the same type; unknown types are added at the end.
        /// </summary>
        private static void UpdateColor(List<FeatureColor> colors, FeatureColor newColor) {
            foreach (var exsitColor in colors) {
                if (exsitColor.type == newColor.type) {
                    exsitColor.colors = newColor.colors;
                    return;
                }
            }

            colors.Add(newColor);
        }
    }

    [Serializable]
    public class FeatureDesc {
        public AssetType part;
        public string assetID;
        public Color32 color;
    }

    [Serializable]
    public class CharacterProfile {
        /// <summary>
        /// The file lives at AssetLoader.assetPath plus this name, and Reset, Load and Save all use
        /// that path.
        /// </summary>
        public const string FILE_NAME = "Character Profile.json";
        private const string DEFAULT_PROFILE_PATH = "Default Profile";

        public Sex sex;
        /// <summary>
        /// Seconds since a fixed UTC epoch, stamped by Save. DownloadManager compares it against
        /// incoming profiles.
        /// </summary>
        public int lastUpdateTime;
        public FeatureDesc[] selectedFeatures;

        /// <summary>
        /// Set true by LoadFromFile and Save. JsonUtility writes fields only, so this auto-property
        /// is not part of the saved JSON.
        /// </summary>
        public bool hasSavedProfile {
            get; private set;
        }

        /// <summary>
        /// Rises by one on every Save and returns to zero on Reset.
        /// </summary>
        public static int modifiedStamp {
            get; private set;
        }

        /// <summary>
        /// onSexUpdate fires from UpdateSex, onAssetUpdate only from the assetID overload of
        /// UpdateSelectedFeature, and onProfileSave from Save. Reset leaves all three subscribed.
        /// </summary>
        public static OnSexUpdate onSexUpdate;
        public static OnAssetUpdate onAssetUpdate;
        public static OnProfileSave onProfileSave;

        /// <summary>
        /// The sex used when no profile file exists. UpdateSex changes it, and Reset sets it back
        /// to female.
        /// </summary>
        private static Sex _selectedSex = Sex.female;
        /// <summary>
        /// The Update methods only act while this is true. StartModification sets it, and Save and
        /// CancelModification clear it.
        /// </summary>
        private static bool sIsModifying = false;

        private static CharacterProfile sInstance = null;
        private static CharacterProfile sSavedInstance = null;

        /// <summary>
        /// Loads from file or defaults on first access and again after Reset clears sInstance.
        /// </summary>
        public static CharacterProfile instance {
            get {
                if (sInstance == null) {
                    Load();
                }

                return sInstance;
            }
        }

        /// <summary>
        /// Clears memory state and deletes the file. The next instance access builds a fresh
        /// profile from the female defaults.
        /// </summary>
        public static void Reset() {
            Debug.Log("CharacterProfile is reset");
            modifiedStamp = 0;
            _selectedSex = Sex.female;
            sInstance = null;
            sSavedInstance = null;

            string path = AssetLoader.assetPath + FILE_NAME;
            if (File.Exists(path)) {
                File.Delete(path);
            }
        }

        // WebGL 初始化
        public static void LoadFromJson(string json)
        {
            sInstance = JsonUtility.FromJson<CharacterProfile>(json);
            sInstance.Save();
        }

        /// <summary>
        /// The snapshot is taken before the change, so CancelModification restores both the old sex
        /// and its features. Defaults load only when the sex differs, replacing every feature.
        /// onSexUpdate fires even when the sex is unchanged.
        /// </summary>
        public static void UpdateSex(Sex sex) {
            StartModification();
            _selectedSex = sex;

            if (instance.sex != sex) {
                LoadDefault(sex);
            }

            if (onSexUpdate != null) {
                onSexUpdate(sex);
            }
        }

        /// <summary>
        /// Only the first call takes a snapshot, so later calls keep the state from before the
        /// first edit. The profile is loaded first if it has not been yet.
        /// </summary>
        public static void StartModification() {
            sIsModifying = true;
            if (sSavedInstance == null) {
                sSavedInstance = instance.Clone();
            }
        }

        // 取消当前Modification, 还原修改前的状态
        public static void CancelModification() {
            sIsModifying = false;
            if (sSavedInstance != null) {
                // The snapshot is a deep clone, so the restored profile shares no feature objects
                // with the discarded edits.
                sInstance = sSavedInstance;
            }
            sSavedInstance = null;
        }

        /// <summary>
        /// Ignored outside a modification. The part must already exist in selectedFeatures, or
        /// GetSelectedFeature returns null and this throws.
        /// </summary>
        public void UpdateSelectedFeature(AssetType part, string assetID) {
            if (!sIsModifying) {
                return;
            }

            GetSelectedFeature(part).assetID = assetID;
            if (onAssetUpdate != null) {
                onAssetUpdate(part, assetID);
            }
        }

        /// <summary>
        /// Unlike the assetID overload, it raises no onAssetUpdate.
        /// </summary>
        public void UpdateSelectedFeature(AssetType part, Color color) {
            if (!sIsModifying) {
                return;
            }

            GetSelectedFeature(part).color = color;
        }

        /// <summary>
        /// A linear scan that returns the first feature for the part, or null when none exists.
        /// selectedFeatures must not be null.
        /// </summary>
        public FeatureDesc GetSelectedFeature(AssetType part) {
            FeatureDesc target = null;
            for (int i = 0; i < selectedFeatures.Length; i++) {
                if (selectedFeatures[i].part == part) {
                    target = selectedFeatures[i];
                    break;
                }
            }

            return target;
        }

        /// <summary>
        /// Reports true when no snapshot exists, which holds before StartModification and after
        /// Save. Features are compared by index, so both arrays must list parts in the same order.
        /// Colors are compared after converting Color32 to Color.
        /// </summary>
        public bool IsModified() {
            if (sSavedInstance == null) {
                return true;
            }
            if (sSavedInstance.sex != sex) {
                return true;
            }

            bool modified = false;
            for (int i = 0; i < selectedFeatures.Length; i++) {
                if (selectedFeatures[i].assetID != sSavedInstance.selectedFeatures[i].assetID ||
                    (Color)selectedFeatures[i].color != (Color)sSavedInstance.selectedFeatures[i].color) {
                    modified = true;
                    break;
                }
            }

            return modified;
        }

        /// <summary>
        /// The order matters: the modification state is cleared and the time stamped, and Validate
        /// runs before writing, so the file never holds the other sex's assets. Write errors are
        /// only logged, and onProfileSave fires even when the write fails.
        /// </summary>
        public void Save() {
            modifiedStamp++;
            hasSavedProfile = true;

            sIsModifying = false;
            sSavedInstance = null;
            lastUpdateTime = (int)(DateTime.UtcNow.Subtract(new DateTime(2018, 1, 1)).TotalSeconds);

            Validate();

            string savePath = AssetLoader.assetPath + FILE_NAME;
            try {
                FileUtility.WriteText(savePath, JsonUtility.ToJson(this));
                Debug.Log("Character profile saved.");
            } catch (Exception e) {
                Debug.LogError("CharacterProfile save failed : " + e.Message);
            }

            if (onProfileSave != null) {
                onProfileSave();
            }
        }

        // 完成保存Json前的字段检测
        private void Validate() {
            Sex notSex = sex == Sex.female ? Sex.male : Sex.female;
            string notSexPath = "assets/" + notSex;
            foreach (var item in selectedFeatures) {
                if (item.assetID.StartsWith(notSexPath)) {
                    Debug.LogError("Feature error, load default!");
                    LoadDefault(sex);
                    break;
                }
            }
        }

        /// <summary>
        /// Without a file, the new profile takes defaults for _selectedSex and keeps
        /// hasSavedProfile false.
        /// </summary>
        private static void Load() {
            string path = AssetLoader.assetPath + FILE_NAME;
            Debug.Log("CharacterProfile path : " + path);

            if (File.Exists(path)) {
                LoadFromFile(path);
            } else {
                Debug.Log("CharacterProfile doesn't exist");
                sInstance = new CharacterProfile();
                LoadDefault(_selectedSex);
            }
        }

        private static void LoadFromFile(string filePathName) {
            Debug.Log("CharacterProfile exist");
            string json = File.ReadAllText(filePathName);
            sInstance = JsonUtility.FromJson<CharacterProfile>(json);
            sInstance.hasSavedProfile = true;
        }

        /// <summary>
        /// defaultProfiles is indexed by the Sex enum's integer value, so that array must follow
        /// the enum's order. sInstance must already exist, which Load and UpdateSex ensure. Only
        /// sex and selectedFeatures change; lastUpdateTime is left as it is.
        /// </summary>
        private static void LoadDefault(Sex sex) {
            sInstance.sex = sex;
            TextAsset[] jsons = MonoSingleton<ResourceManager>.instance.defaultProfiles;

            CharacterProfile defaultCharacterProfile = JsonUtility.FromJson<CharacterProfile>(jsons[(int)sex].text);
            sInstance.selectedFeatures = defaultCharacterProfile.selectedFeatures;
        }

        /// <summary>
        /// Creates new FeatureDesc objects, so editing the live profile cannot change the snapshot.
        /// Color32 is a struct and is copied by value.
        /// </summary>
        private static FeatureDesc[] DeepCopyDesc(FeatureDesc[] src) {
            FeatureDesc[] result = null;
            result = new FeatureDesc[src.Length];
            for (int i = 0; i < src.Length; i++) {
                result[i] = new FeatureDesc();
                result[i].part = src[i].part;
                result[i].assetID = src[i].assetID;
                result[i].color = src[i].color;
            }

            return result;
        }

        /// <summary>
        /// Used by StartModification to take the snapshot; the features are deep-copied through
        /// DeepCopyDesc.
        /// </summary>
        private CharacterProfile Clone() {
            return new CharacterProfile {
                sex = this.sex,
                lastUpdateTime = this.lastUpdateTime,
                hasSavedProfile = this.hasSavedProfile,
                selectedFeatures = DeepCopyDesc(selectedFeatures)
            };
        }
    }


}
