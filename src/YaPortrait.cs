/*
 * Shows an animated placeholder from a sprite sheet while native code fetches a portrait, then
 * loads the returned file into the same RawImage. SetURL only stores the address; Update starts
 * the load, at most once per enable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class YaPortrait : MonoBehaviour
{
    private RawImage myImg;

    private string loadUrl;
    private IEnumerator showPortrait;

    private void OnEnable()
    {
        // Clearing the handle lets Update start a new load of the stored URL after each enable.
        showPortrait = null;
        StartCoroutine(ShowImgs());
    }

    private void Awake()
    {
        myImg = GetComponent<RawImage>();
    }

    private IEnumerator ShowImgs()
    {
        var waitTime = 0.2f;
        var w = 0.33333f;
        var h = 0.5f;
        while (true)
        {
            // Steps every 0.2 seconds through five cells of a three-by-two sheet: the top row from
            // left to right, then the first two cells of the bottom row.
            myImg.uvRect = new Rect(0, 0.5f, w, h);
            yield return new WaitForSeconds(waitTime);
            myImg.uvRect = new Rect(0.33333f, 0.5f, w, h);
            yield return new WaitForSeconds(waitTime);
            myImg.uvRect = new Rect(0.66666f, 0.5f, w, h);
            yield return new WaitForSeconds(waitTime);
            myImg.uvRect = new Rect(0.0f, 0.0f, w, h);
            yield return new WaitForSeconds(waitTime);
            myImg.uvRect = new Rect(0.33333f, 0.0f, w, h);
            yield return new WaitForSeconds(waitTime);
        }
    }

    void Update()
    {
        if (showPortrait == null && loadUrl != null)
        {
            showPortrait = StartShowPortrait(loadUrl);
            StartCoroutine(showPortrait);
        }
    }

    public void SetURL(string url)
    {
        loadUrl = url;
    }

    public IEnumerator StartShowPortrait(string url)
    {
        string path = null;

        print("StartShowPortrait,path : " + url);
        path = HomeNative._checkAndDownloadGIFImageWithURL(url);
        print("result : " + path);
        yield return new WaitForSeconds(0.05f);
        // The native check repeats every 0.1 seconds until it returns a non-empty path.
        do
        {
            path = HomeNative._checkAndDownloadGIFImageWithURL(url);
            print("result : " + path);//为空时还去找path
            yield return new WaitForSeconds(0.1f);
        } while (string.IsNullOrEmpty(path));
        string filePath = "file://" + path;
        WWW www = new WWW(filePath);
        print("www.url : " + www.url);
        yield return www;
        // The texture is replaced only when the file loads without error; the request is disposed
        // either way.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            myImg.texture = www.texture;
        }
        www.Dispose();
    }
}
