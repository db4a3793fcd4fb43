/*
 * Tab that shows the skin colour grid while switched on and hides it while off. The grid's own
 * enable and disable handlers then raise its static events.
 */
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Jalnetro.UI.Setup
{
	public class SkinColorToggle : MonoBehaviour
	{
		public SkinColorItemGrid grid;

		void Start()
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
		}

		void OnValueChanged(bool isOn)
		{
			grid.gameObject.SetActive(isOn);			
		}
	}
}
