/*
 * Runs two separate check-and-download jobs, one for the player's own JSON resources and one for
 * another character's. Each job uses a fresh CheckDownloadCenter and passes its status, progress
 * and end callbacks on to HomeNative. Each job has a busy flag that blocks a second request while
 * it runs. The flag clears on a status other than 1, when the end callback fires, or on
 * cancelRequest.
 */
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalnetro.Resources;
using Jalnetro.NetWork;
using UnityEngine;

public class DownLoadOtherCharaterBundles : MonoBehaviour
{

    float DownLoadProgess = 0;
    float DownLoadCout = 0;
    float DownLoadAbCount = 0;

    Dictionary<string, string> otherCharacrDictionary;

    private static DownLoadOtherCharaterBundles sInstance;

    public delegate void OtherAssetBundleDownLoadDelegate(Dictionary<string, string> otherDictionary);

    public static event OtherAssetBundleDownLoadDelegate otherAssetBundleDownLoad;

    public static DownLoadOtherCharaterBundles instance
    {
        get
        {
            // Compared as a plain reference: a MonoBehaviour made with new compares equal to null.
            if (null == (object)sInstance)
            {
                sInstance = new DownLoadOtherCharaterBundles();
            }
            return sInstance;
        }
    }

    public Action<Dictionary<string, string>> otherAssetBundleDownLoadHander;

    // Use this for initialization
    void Start()
    {

    }

    int iDownloadStartCount = 0;
    /// <summary>
    /// Per-job busy flags: each is set before its download starts and cleared only by that job's
    /// status, end or cancel path.
    /// </summary>
    bool mMyJsonIsChecking = false;
    bool mOtherJsonIsChecking = false;
    public void checkAndDownloadMyJson()
    {
        // A repeat call while the own-JSON job runs returns silently; the other-JSON path reports
        // -2 instead.
        if(mMyJsonIsChecking)
        {
            return;
        }
        mMyJsonIsChecking = true;
        string jsonPath = Help.getMyJsonPath();
        CheckDownloadCenter download = new CheckDownloadCenter();
        // The three callbacks belong to this job only, and the flag stays set until one of them
        // clears it.
        download.checkAndDownloadWithJsonPath(jsonPath,
                            downloadCenterMyJsonStatues,
                            downloadCenterMyJsonProgress,
                            downloadCenterMyJsonEnd);
    }

    public void cancelRequest()
    {
        // Frees both jobs at once, so either can be started again right after a cancel.
        NetworkService.CancalRequest();
        mMyJsonIsChecking = false;
        mOtherJsonIsChecking = false;
    }

    void downloadCenterMyJsonStatues(int iStatus)
    {
        HomeNative._checkAndDownloadMyJsonEndWithStatus(iStatus);
        // Only status 1 counts as still running and leaves the wait to the end callback; any other
        // value ends the job here. For example, status 0 clears the flag so the next call can
        // start.
        if (iStatus != 1)
        {
            mMyJsonIsChecking = false;
        }
    }
    void downloadCenterMyJsonProgress(float fProgress)
    {
        HomeNative._downloadMyJsonResProgress(fProgress);
    }
    void downloadCenterMyJsonEnd(Dictionary<string, string> jsonDict)
    {
        // A null dictionary is reported as failure, and any non-null one, even an empty one, as
        // success.
        if (null != jsonDict)
        {
            HomeNative._downloadMyJsonResEnd(true);
        }
        else
        {
            HomeNative._downloadMyJsonResEnd(false);
        }
        mMyJsonIsChecking = false;
    }

    public void checkAndDownloadOtherResWithJson(string jsonPath)
    {
        Help.DebugLog("checkAndDownloadOtherResWithJson == " + jsonPath);
        // When busy, the request is refused with -2 and the running job's flag is left untouched.
        if (mOtherJsonIsChecking)
        {
            HomeNative._checkAndDownloadOtherEndWithStatus(-2);
            return;
        }
        mOtherJsonIsChecking = true;
        // An empty path is refused with -1 and the flag is released at once, so no download
        // starts.
        if (jsonPath.Equals(string.Empty))
        {
            HomeNative._checkAndDownloadOtherEndWithStatus(-1);
            mOtherJsonIsChecking = false;
        }else
        {
            CheckDownloadCenter download = new CheckDownloadCenter();
            download.checkAndDownloadWithJsonPath(jsonPath,
                                downloadCenterOtherJsonStatues,
                                downloadCenterOtherJsonProgress,
                                downloadCenterOtherJsonEnd);
        }
    }
    void downloadCenterOtherJsonStatues(int iStatus)
    {
        HomeNative._checkAndDownloadOtherEndWithStatus(iStatus);
        // Same rule as the own-JSON job: any status but 1 ends the job.
        if (iStatus != 1)
        {
            mOtherJsonIsChecking = false;
        }
    }
    void downloadCenterOtherJsonProgress(float fProgress)
    {
        HomeNative._downloadOtherResProgress(fProgress);
    }
    void downloadCenterOtherJsonEnd(Dictionary<string, string> jsonDict)
    {
        if (null != jsonDict)
        {
            HomeNative._downloadOtherResEnd(true);
        }
        else
        {
            HomeNative._downloadOtherResEnd(false);
        }
        mOtherJsonIsChecking = false;
    }
}
