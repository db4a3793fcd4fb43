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
		// A new sprite is created every frame from the icon, keeping the current sprite's pivot.
		mainExitImg.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), mainExitImg.sprite.pivot);        
		exitDialog.texture = YaSingleMono<StayBackground>.Instance.exit_game_bg;
		btnYes.texture = YaSingleMono<StayBackground>.Instance.exit_yes_btn;
		btnNo.texture = YaSingleMono<StayBackground>.Instance.exit_no_btn;
		myCanvas.enabled = true;
	}
}
