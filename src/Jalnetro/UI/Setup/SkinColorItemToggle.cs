/*
 * Skin colour swatch. It starts switched on when the profile's head colour matches its colour, and
 * when switched on it applies that colour to the user character's head.
 */
using Jalnetro.Characters;
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.UI;

namespace Jalnetro.UI.Setup
{
	public class SkinColorItemToggle : ColorToggle
    {
		/// <summary>
		/// Holds the colour passed to Init; OnValueChanged applies this value.
		/// </summary>
		Color mColor;
        public override void Init(ToggleGroup parent, Color color)
        {
            base.Init(parent, color);

			FeatureDesc desc = CharacterProfile.instance.GetSelectedFeature(AssetType.head);
            mToggle.isOn = desc.color == color;
			mColor = color;
        }

        protected override void OnValueChanged(bool isOn)
        {
            if (!isOn)
            {
                return;
            }

			Character.user.UpdateColor(AssetType.head, mColor);
        }
    }
}
