/*
 * Test harness for the feature and clothes panels. On Start it sets the profile's sex from the
 * inspector field, spawns the user character and places it under the feature anchor. OnOK moves
 * from the feature panel to the clothes panel and carries the character to the clothes anchor;
 * when the feature panel is not active, OnOK saves the profile. OnBack returns to the feature
 * panel only while the clothes panel is active. The current step is read from the panels'
 * activeSelf flags.
 */
using Jalnetro.Characters;
using Jalnetro.Resources;
using UnityEngine;
using Utils;

namespace Jalnetro.UI.Setup
{
    public class FeatureItemDebugger : MonoBehaviour
    {
        public Sex sex;
        public GameObject featureSelection;
        public GameObject clothesSelection;
        public Transform featureSelectionAnchor;
        public Transform clothesSelectionAnchor;
        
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
            CharacterProfile.UpdateSex(sex);

            // The next line relies on Character.user being available once CreateUser has run.
            CharacterSpawner.instance.CreateUser();
            // Passing false keeps the character's local offsets, so it sits at the anchor's
            // position.
            Character.user.transform.SetParent(featureSelectionAnchor, false);
        }

        public void OnBack()
        {
            if (clothesSelection.activeSelf)
            {
                clothesSelection.SetActive(false);
                featureSelection.SetActive(true);
                Character.user.transform.SetParent(featureSelectionAnchor, false);
            }
        }

        public void OnOK()
        {
            // Only the feature panel's activeSelf is checked, so if neither panel is active, OK
            // goes straight to saving.
            if (featureSelection.activeSelf)
            {
                featureSelection.SetActive(false);
                clothesSelection.SetActive(true);

                Character.user.transform.SetParent(clothesSelectionAnchor, false);
            }
            else
            {
                CharacterProfile.instance.Save();
            }
        }
    }
}
