using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the exit button and dialog with themed textures, and hides the whole canvas until the exit
/// icon texture exists.
/// </summary>
public class HomeBtnExit : MonoBehaviour
{
	public Image mainExitImg;
	public RawImage exitDialog;
	public RawImage btnYes;
	public RawImage btnNo;
	private Canvas myCanvas;
	private void Start ()
	{
		myCanvas = GetComponent<Canvas>();
	}

	private void Update ()
	{
		if (YaSingleMono<StayBackground>.Instance.icon_exit == null)
		{
			myCanvas.enabled = false;
			return;
		}
		Texture2D t = YaSingleMono<StayBackground>.Instance.icon_exit;
		// A new sprite is created when the icon changes, keeping the current sprite's pivot (in pixels;
		// Create takes it normalized).
		if (mainExitImg.sprite.texture != t)
		{
			Sprite s = mainExitImg.sprite;
			mainExitImg.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(s.pivot.x / s.rect.width, s.pivot.y / s.rect.height));
		}
		exitDialog.texture = YaSingleMono<StayBackground>.Instance.exit_game_bg;
		btnYes.texture = YaSingleMono<StayBackground>.Instance.exit_yes_btn;
		btnNo.texture = YaSingleMono<StayBackground>.Instance.exit_no_btn;
		myCanvas.enabled = true;
	}
}
