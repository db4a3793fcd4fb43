/*
 * Tab for one body part. The static selectedFeature and onSelectionUpdate let other components
 * follow whichever tab is active. Each tab shows its item grid while on and hides it while off.
 */
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

namespace Jalnetro.UI.Setup
{
    public class FeatureToggle : MonoBehaviour
    {
        public AssetType bodyPart;
        public FeatureItemGrid grid;
        
        /// <summary>
        /// This is static, so it outlives any scene's objects, and subscribers remove their own
        /// listeners.
        /// </summary>
        public static UnityEvent onSelectionUpdate = new UnityEvent();
        public static FeatureToggle selectedFeature { get; private set; }

        protected virtual void Start()
        {
            Toggle toggle = GetComponent<Toggle>();
            if (toggle == null)
            {
                Debug.LogError("Toggle is missing!");
            }

            if (grid == null)
            {
                Debug.LogError("Grid is missing!");
            }

            toggle.onValueChanged.AddListener(OnValueChanged);
            // Start records the tab that is already on without raising onSelectionUpdate.
            if (toggle.isOn)
            {
                selectedFeature = this;
            }
        }

        protected virtual void OnValueChanged(bool isOn)
        {
            grid.gameObject.SetActive(isOn);
            
            // The event fires only when the selection actually changes to this tab, so switching
            // the same tab on again does not rebuild its listeners' views.
            if (isOn && selectedFeature != this)
            {
                selectedFeature = this;

                onSelectionUpdate.Invoke();
            }
        }
    }
}
