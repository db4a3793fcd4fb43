using UnityEngine;
using UnityEngine.UI;

namespace Jalnetro.UI
{
    /// <summary>
    /// Base of the colour swatches: a Toggle whose Image shows the colour.
    /// </summary>
    public abstract class ColorToggle : MonoBehaviour
    {
        protected Toggle mToggle;
        protected Image mImage;

        /// <summary>
        /// Puts the swatch under the group, colours its Image and joins the group. The listener is
        /// added here, so a subclass that switches the toggle on after this call gets
        /// OnValueChanged(true).
        /// </summary>
        public virtual void Init(ToggleGroup parent, Color color)
        {
            transform.SetParent(parent.transform, false);

            mToggle = GetComponent<Toggle>();
            mImage = GetComponentInChildren<Image>();
            mImage.color = color;

            mToggle.group = parent;
            mToggle.onValueChanged.AddListener(OnValueChanged);
        }

        protected abstract void OnValueChanged(bool isOn);
    }
}
