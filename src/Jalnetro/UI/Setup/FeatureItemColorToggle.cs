/*
 * A colour swatch in the feature colour strip. It starts switched on when its colour matches the
 * colour saved in the profile for the selected body part. When switched on, it applies its image
 * colour to the user character for that part.
 */
using Jalnetro.Characters;
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.UI;

namespace Jalnetro.UI.Setup
{
    public class FeatureItemColorToggle : ColorToggle
    {
        public override void Init(ToggleGroup parent, Color color)
        {
            base.Init(parent, color);

            FeatureDesc desc = CharacterProfile.instance.GetSelectedFeature(FeatureToggle.selectedFeature.bodyPart);
            mToggle.isOn = desc.color == color;
        }

        protected override void OnValueChanged(bool isOn)
        {
            if (!isOn)
            {
                return;
            }

            Character.user.UpdateColor(FeatureToggle.selectedFeature.bodyPart, mImage.color);
        }
    }
}
