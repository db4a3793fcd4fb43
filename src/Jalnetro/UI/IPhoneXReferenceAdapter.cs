/*
 * On Start, when IPhoneXAdapter.IsIPhoneX holds, copies pivot, anchors, anchored position and size
 * from reference onto this object's RectTransform.
 */
using UnityEngine;

namespace Jalnetro.UI
{
	public class IPhoneXReferenceAdapter : MonoBehaviour
	{
		public RectTransform reference;

		// Use this for initialization
		void Start()
		{
			if (reference == null)
				Debug.LogError("Reference is missing!");

			// On any other device or screen size, the object keeps its own layout.
			if (!IPhoneXAdapter.IsIPhoneX())
				return;

			RectTransform rect = transform as RectTransform;

			if (rect == null)
			{
				Debug.LogError("RectTransform is missing!");
				return;
			}

			rect.pivot = reference.pivot;
			rect.anchorMin = reference.anchorMin;
			rect.anchorMax = reference.anchorMax;
			rect.anchoredPosition = reference.anchoredPosition;
			rect.sizeDelta = reference.sizeDelta;
		}
	}
}
