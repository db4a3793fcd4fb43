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
        /// Puts the swatch under the group, names it after the colour, colours its Image and joins
        /// the group.
        /// </summary>
        public virtual void Init(ToggleGroup parent, Color color)
        {
            transform.SetParent(parent.transform, false);
            Color32 c = color;
            name = c.r + "," + c.g + "," + c.b;

            mToggle = GetComponent<Toggle>();
            mImage = GetComponentInChildren<Image>(true);
            mImage.color = color;

            mToggle.group = parent;
        }

        /// <summary>
        /// The listener is added after Init, so the pre-selection that a subclass makes at the end
        /// of its Init does not apply the colour again.
        /// </summary>
        protected virtual void Start()
        {
            mToggle.onValueChanged.AddListener(OnValueChanged);
        }

        protected abstract void OnValueChanged(bool isOn);
    }
}
