/*
 * Screen for choosing the character's sex. Either sex button sets RESET_CHAR to 1, stores the sex
 * in the profile and loads the FeatureSelection scene one frame later. sexSelected blocks repeated
 * clicks. The back button is hidden when no profile has been saved. BackToNative sets RESET_CHAR
 * to 0 and hands control back to the native host.
 */
using System.Collections;
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalnetro.UI.Setup
{
    public class SexSelection : MonoBehaviour
    {
        /// <summary>
        /// Once set, it ignores further clicks on either button, so only one scene load is started.
        /// </summary>
        private bool sexSelected;
        [SerializeField]
        private GameObject backButton;

        private void Start()
        {
            if (!CharacterProfile.instance.hasSavedProfile)
            {
                backButton.SetActive(false);
            }
        }

        public void OnClickFemale()
        {
            if (sexSelected)
            {
                return;
            }

            sexSelected = true;
            // TopBar reads this flag: with 1, OK on the feature panel moves on to the clothes
            // panel instead of finishing.
            PlayerPrefs.SetInt("RESET_CHAR", 1);
            CharacterProfile.UpdateSex(Sex.female);

            Debug.Log("OnClickFemale invoked, start coroutine");
            StartCoroutine(LoadFeatureSelectionScene());
        }

        public void OnClickMale()
        {
            if (sexSelected)
            {
                return;
            }

            sexSelected = true;
            PlayerPrefs.SetInt("RESET_CHAR", 1);
           CharacterProfile.UpdateSex(Sex.male);

            Debug.Log("OnClickMale invoked, start coroutine");
            StartCoroutine(LoadFeatureSelectionScene());
        }

        private IEnumerator LoadFeatureSelectionScene()
        {
            // Loading waits one frame before it starts.
            yield return null;
            SceneManager.LoadScene("FeatureSelection");
        }

        public void BackToNative() {
            
            
            PlayerPrefs.SetInt("RESET_CHAR", 0);        // 不改变人物形象
            HomeNative._wantToBack();
            
        }
    }
}
