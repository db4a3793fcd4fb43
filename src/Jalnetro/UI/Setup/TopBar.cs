/*
 * Navigation bar of the character editor, which switches between the feature panel and the clothes
 * panel. Start opens a profile modification session, spawns the user and places it under the
 * feature anchor. The RESET_CHAR preference chooses the flow. With 1, OK on the feature panel
 * moves to the clothes panel and Back steps back; with 0, Back cancels at once and OK finishes.
 * Finishing saves and builds statistics JSON only if the profile was modified or never saved;
 * otherwise it tells the native host that nothing changed. It then passes the JSON, or an empty
 * string, to the native host.
 */
using Jalnetro.Characters;
using Jalnetro.Resources;
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utils;

namespace Jalnetro.UI.Setup
{
    public class TopBar : MonoBehaviour
    {
        public GameObject featureSelection;
        public GameObject clothesSelection;
        public Transform featureSelectionAnchor;
        public Transform clothesSelectionAnchor;

        /// <summary>
        /// Tracks which panel is showing and is compared by reference with featureSelection; Start
        /// sets it to the feature panel.
        /// </summary>
        private GameObject currentSelection;

        private void Start()
        {
            if (featureSelection == null)
            {
                Debug.LogError("Feature selection is missing!");
            }

            if (clothesSelection == null)
            {
                Debug.LogError("Clothes selection is missing!");
            }

            if (featureSelectionAnchor == null)
            {
                Debug.LogError("Feature selection anchor is missing!");
            }

            if (clothesSelectionAnchor == null)
            {
                Debug.LogError("Clothes selection anchor is missing!");
            }

            // Script behaviour when run separately
            CharacterProfile.StartModification();
            
            CharacterSpawner.instance.CreateUser();
            Character.user.transform.SetParent(featureSelectionAnchor, false);
            currentSelection = featureSelection;
        }

        public void OnBack()
        {
            Debug.Log("Topbar OnBack invoked");

            // GetInt returns 0 when the key is absent, so a missing flag takes this cancel path.
            if (PlayerPrefs.GetInt("RESET_CHAR") == 0)
            {
                CharacterProfile.CancelModification();
                return;
            }

            // On the feature panel Back cancels; on the clothes panel it re-shows the feature panel.
            if (currentSelection == featureSelection)
            {
                CharacterProfile.CancelModification();
            }
            else
            {
                featureSelection.SetActive(true);
                clothesSelection.SetActive(false);
                currentSelection = featureSelection;

                Character.user.transform.SetParent(featureSelectionAnchor, false);
            }
        }
        
        public void OnOK()
        {
            Debug.Log("存档配置信息");
            // 确保是在创建角色界面
            if (currentSelection == featureSelection && PlayerPrefs.GetInt("RESET_CHAR") == 1)
            {
                // 如果是第一个界面，ok就是进入第二界面
                SelectCloth();
            } else
            {
                string json = string.Empty;
                // Clearing the flag before finishing means a later Back or OK on this bar takes
                // the RESET_CHAR 0 paths.
                PlayerPrefs.SetInt("RESET_CHAR", 0);
                // 如果改动过属性或者之前还没有存档，设定新属性并存档
                if (CharacterProfile.instance.IsModified() || !CharacterProfile.instance.hasSavedProfile)
                {
                    CharacterProfile.instance.Save();
                    json = GetCharacterStatisticsJSON();
                }
                else
                    HomeNative._unityFeatureInvariant();
                // json stays empty when nothing was saved, so the native host receives an empty
                // string in that case.
                OnSetupComplete(json);
            }
        }

        public void SelectCloth()
        {
            featureSelection.SetActive(false);
            clothesSelection.SetActive(true);
            currentSelection = clothesSelection;

            Character.user.transform.SetParent(clothesSelectionAnchor, false);
        }

        private void OnSetupComplete(string json)
        {
            Debug.Log("Character setup complete, statistics json : \n" + json);

            HomeNative._setUpComplete(json);
        }

        /// <summary>
        /// Builds the statistics JSON from the profile's sex, an optional "suit" entry taken from
        /// the file name of the selected suit, and one entry per selected feature that has an
        /// asset. Unknown, bottom and shoe parts are skipped. For example, a head feature with
        /// assetID "dir/x" gives key "head" and the value "x" after its time stamp suffix is
        /// removed.
        /// </summary>
        private string GetCharacterStatisticsJSON()
        {
            CharacterStatistics statistics = new CharacterStatistics();
            Feature feature = null;
            List<Feature> features = new List<Feature>();
            // Add sex
            statistics.sex = CharacterProfile.instance.sex.ToString();

            // Add suit
            if (!string.IsNullOrEmpty(ClothesSuitToggle.selectedSuit))
            {
                feature = new Feature();
                feature.key = "suit";
                feature.value = Path.GetFileName(ClothesSuitToggle.selectedSuit);
                features.Add(feature);
            }

            foreach (FeatureDesc desc in CharacterProfile.instance.selectedFeatures)
            {
                if (desc.part == AssetType.unknown || 
                    desc.part == AssetType.bottom || 
                    desc.part == AssetType.shoe)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(desc.assetID))
                {
                    feature = new Feature();
                    feature.key = desc.part.ToString();
                    feature.value = TimeStamp.RemoveTimeStampSuffix(Path.GetFileName(desc.assetID));
                    features.Add(feature);
                }
            }

            statistics.features = features.ToArray();
            return JsonUtility.ToJson(statistics);
        }

        /// <summary>
        /// These are Serializable with public fields so that JsonUtility includes them; features
        /// becomes an array of key and value objects.
        /// </summary>
        [System.Serializable]
        public class CharacterStatistics
        {
            public string sex;
            public Feature[] features;
        }

        [System.Serializable]
        public class Feature
        {
            public string key;
            public string value;
        }
    }
}
