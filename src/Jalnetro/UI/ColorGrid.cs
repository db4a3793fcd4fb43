using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalnetro.UI
{
    /// <summary>
    /// Base of the colour strips: makes one ColorToggle per colour under its own ToggleGroup and
    /// leaves the content size to the subclass.
    /// </summary>
    public abstract class ColorGrid : MonoBehaviour
    {
        public ColorToggle togglePrefab;

        protected List<ColorToggle> mCreatedToggles = new List<ColorToggle>();

        protected virtual void Start()
        {
            if (togglePrefab == null)
            {
                Debug.LogError("Color toggle prefab is missing!");
            }

            if (GetComponent<ToggleGroup>() == null)
            {
                Debug.LogError("ToggleGroup is missing!");
            }
        }

        /// <summary>
        /// Replaces the toggles made before with one toggle per colour; null or empty leaves none.
        /// UpdateContentSize runs only when at least one toggle was made.
        /// </summary>
        protected virtual void CreateColorToggles(Color32[] colors)
        {
            foreach (ColorToggle toggle in mCreatedToggles)
            {
                // Hidden at once, so a layout run before the deferred destroy skips it.
                toggle.gameObject.SetActive(false);
                Destroy(toggle.gameObject);
            }
            mCreatedToggles.Clear();

            if (colors == null || colors.Length == 0)
            {
                return;
            }

            ToggleGroup group = GetComponent<ToggleGroup>();
            foreach (Color32 color in colors)
            {
                ColorToggle toggle = Instantiate(togglePrefab);
                mCreatedToggles.Add(toggle);
                toggle.Init(group, color);
            }

            UpdateContentSize(mCreatedToggles[mCreatedToggles.Count - 1].transform as RectTransform);
        }

        protected abstract void UpdateContentSize(RectTransform lastItem);
    }
}
