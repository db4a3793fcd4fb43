using UnityEngine;

/// <summary>
/// Plain (non-scene) holder of the state that the AR, lens, GIF and movie code share: rebuild flags,
/// skin colours, the SLAM anchor position and the double character. It lives for the whole run.
/// </summary>
public class Singleton
{
    private static Singleton sInstance;

    public static Singleton GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new Singleton();
        }
        return sInstance;
    }

    /// <summary>
    /// Set when the user character must be rebuilt before the next sticker (GIF or movie).
    /// </summary>
    public bool bNeedReCreateUserForSticker;
    /// <summary>
    /// Set when the double-character pair must be rebuilt before the next double sticker.
    /// </summary>
    public bool bNeedReCreateDoubleUserForSticker;

    public Color mMySkinColor;
    public Color mOtherSkinColor;

    /// <summary>
    /// True while the face lens runs.
    /// </summary>
    public bool bLensRunNow;

    /// <summary>
    /// The SLAM anchor position the host reports.
    /// </summary>
    public float slmPosX;
    public float slmPosY;
    public float slmPosZ;

    public GameObject mDoubleCharator;

    /// <summary>
    /// True while a GIF is being rendered through the movie maker.
    /// </summary>
    public bool mBGIFRenderNow;
}
