/*
 * Plays back the current recorded video from native code in a RawImage, and lets the viewer close
 * it, save it to the album or open the share dialog.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class ViewRecord : MonoBehaviour
{
    private VideoPlayer videoPlayer;
    private RawImage myRawImage;
    private GameObject lookBg;
    public RawImage savingBox;
    public GameObject shareDialog;
	private void Awake ()
	{
        myRawImage = GetComponent<RawImage>();
        videoPlayer = GetComponent<VideoPlayer>();
        videoPlayer.Stop();
        // The first child is the look background, which SwitchLookBg toggles and CloseThis hides.
        lookBg = transform.GetChild(0).gameObject;
    }

    public void StartPlay()
    {
        string tempPath = HomeNative._getCurrentRecordVideoPath();
        Debug.Log("_getCurrentRecordVideoPath : " + tempPath);
        videoPlayer.url = tempPath;
        // Any exception from Play is swallowed, and the image is still revealed 0.4 seconds later.
        try
        {
            videoPlayer.Play();
        }
        catch { }
        Invoke("ShowRawImage", 0.4f);
    }

    private void ShowRawImage()
    {
        myRawImage.enabled = true;
    }

    public void CloseThis()
    {
        if (YaSingleMono<SoundController>.Instance != null)
        {
            YaSingleMono<SoundController>.Instance.PlayButton01();
        }
        videoPlayer.Stop();
        // Cancelling the pending reveal stops a close made within 0.4 seconds of StartPlay from
        // showing the image again.
        CancelInvoke("ShowRawImage");
        myRawImage.enabled = false;
        lookBg.SetActive(false);
    }

    public void SwitchLookBg()
    {
        lookBg.SetActive(!lookBg.activeSelf);
    }

    public void LookbackDownLoad()
    {
        if (YaSingleMono<SoundController>.Instance != null)
        {
            YaSingleMono<SoundController>.Instance.PlayButton01();
        }
        HomeNative._unitySaveToAlbum(HomeNative._getCurrentRecordVideoPath());
        // The saving box is shown here, and nothing in this class hides it.
        savingBox.enabled = true;
    }

    public void ShowShareDialog()
    {
        if (YaSingleMono<SoundController>.Instance != null)
        {
            YaSingleMono<SoundController>.Instance.PlayButton01();
        }
        shareDialog.SetActive(true);
    }
}
