using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the menu theme (textures, sounds, font colour) as scene fields, tells the host when video
/// recording starts and ends, and shows a short on-screen log.
/// </summary>
public class StayBackground : YaSingleMono<StayBackground>
{
    /// <summary>
    /// PlayerPrefs key of the saved game score.
    /// </summary>
    private const string SCORE_KEY = "GameScore";
    /// <summary>
    /// The on-screen log keeps this many of the latest lines.
    /// </summary>
    private const int PRINT_LINES = 20;

    public Texture2D icon_exit;
    public Texture exit_game_bg;
    public Texture exit_yes_btn;
    public Texture exit_no_btn;

    public Texture2D rankinglist_ranking_bg1;
    public Texture2D rankinglist_ranking_bg2;
    public Texture2D rankinglist_ranking_bg3;
    public Texture2D rankinglist_ranking_bg4;
    public Texture2D rankinglist_ranking_bg_my;
    public Texture2D rankinglist_ranking_bg_my_noScore;
    public Texture2D rankinglist_list_frame_bg;
    public Texture rankinglist_head_bg;
    public Texture rankinglist_list_frame_my;
    public Color rankinglist_fontColor;

    public AudioClip bgm;
    public AudioClip button01;
    public AudioClip button02;

    /// <summary>
    /// Shows the on-screen log, oldest line first.
    /// </summary>
    public Text printText;

    private List<string> printLines = new List<string>();

    public void StartRecordingVideo()
    {
        HomeNative._startRecordingVideo();
    }

    public void EndRecordingVideo()
    {
        HomeNative._endRecordingVideo();
    }

    /// <summary>
    /// Adds a line to the on-screen log (dropping the oldest beyond PRINT_LINES) and to the
    /// console.
    /// </summary>
    public void UnityPrintScroll(string text)
    {
        printLines.Add(text);
        if (printLines.Count > PRINT_LINES)
        {
            printLines.RemoveAt(0);
        }
        printText.text = string.Join("\n", printLines);
        Debug.Log(text);
    }

    /// <summary>
    /// The saved score, 0 when none is saved.
    /// </summary>
    public int GetCurSaveGameScore()
    {
        return PlayerPrefs.GetInt(SCORE_KEY);
    }
}
