/*
 * Grows this object's RectTransform height by EXTRA_HEIGHT once at Start, but only when IsIPhoneX
 * matches. A match needs an iOS player or the macOS editor, with a screen of exactly 1125 by 2436
 * pixels.
 */
using UnityEngine;

namespace Jalnetro.UI
{
	public class IPhoneXAdapter : MonoBehaviour
	{
		public const int SCREEN_HEIGHT = 2436;
		public const int SCREEN_WIDTH = 1125;

		/// <summary>
		/// Pixels added to sizeDelta.y, set per object in the Inspector. A negative value shrinks
		/// the rect instead.
		/// </summary>
		public int EXTRA_HEIGHT;

		private void Start()
		{
			if (!IsIPhoneX())
				return;

			RectTransform launchPadRect = transform as RectTransform;
			if (launchPadRect != null)
			{
				Vector2 sizeDelta = launchPadRect.sizeDelta;
				sizeDelta.y += EXTRA_HEIGHT;
				launchPadRect.sizeDelta = sizeDelta;
			}
			else
			{
				Debug.LogError("RectTransform is missing!");
			}
		}

		public static bool IsIPhoneX()
		{
			bool result = false;

			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
			{
				// Both sides must match exactly, so a rotated screen of 2436 by 1125 returns
				// false.
				if ((Screen.width == IPhoneXAdapter.SCREEN_WIDTH) && (Screen.height == IPhoneXAdapter.SCREEN_HEIGHT))
				{
					result = true;
				}
			}
			return result;
		}
	}
}
