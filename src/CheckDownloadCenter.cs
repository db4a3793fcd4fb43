/*
 * Reads a JSON file of character resource entries into a string dictionary, checks whether each
 * referenced bundle already exists locally, and downloads the missing ones through NetworkService.
 * checkAndDownloadWithJsonPath is the entry point: it stores the callbacks, and on the first
 * missing entry it calls DownLoadOrCopyAssetBundle, which starts one download per missing http
 * entry. Each download reports to AssetBunldeLoadProgess and AssetBunldeDownLoadResult. When the
 * pending counter reaches zero, autoCheckEnd rechecks the files and passes the dictionary, or null
 * on failure, to the end callback. Each callback is set to null right after it fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class CheckDownloadCenter
{

	/// <summary>
	/// Parsed JSON from the last check, shared by every method and handed to the end callback on
	/// success.
	/// </summary>
	private Dictionary<string, string> mJsonDict;
	/// <summary>
	/// The three callbacks are replaced only by non-null arguments, so ones left from an earlier
	/// call stay set.
	/// </summary>
	private System.Action<Dictionary<string, string>> mDownLoadEndHander ;
	private System.Action<float> mDownLoadProgressHander ;
	private System.Action<int> mDownLoadStatusHander;

	/// <summary>
	/// Sum of every value passed to AssetBunldeLoadProgess since the last reset in
	/// DownLoadOrCopyAssetBundle.
	/// </summary>
	private float DownLoadProgess;
	/// <summary>
	/// Number of downloads started, used as the divisor for the reported progress.
	/// </summary>
	private float DownLoadCout;
	private float DownLoadAbCount;
	/// <summary>
	/// Downloads still waiting for a result: incremented per start, decremented per result.
	/// </summary>
	private int iDownloadStartCount;


	public CheckDownloadCenter () {



	}

	/// <summary>
	/// Status codes sent to downLoadStatusHander are 1 when downloads were started, 0 when every
	/// checked entry is present, and -1 when the JSON gave no dictionary. When a status handler is
	/// set, the 0 and -1 cases report only through it and the end handler is not called.
	/// </summary>
	public void checkAndDownloadWithJsonPath(string jsonPath,
	    System.Action<int> downLoadStatusHander,System.Action<float> downLoadProgressHander, System.Action<Dictionary<string, string>> downLoadEndHander)
	{
		if (downLoadStatusHander != null)
		{
			mDownLoadStatusHander = downLoadStatusHander;
		}
		if (downLoadProgressHander != null)
		{
			mDownLoadProgressHander = downLoadProgressHander;
		}
		if (downLoadEndHander != null)
		{
			mDownLoadEndHander = downLoadEndHander;
		}



		var json = Help.JsonCheck (jsonPath);

		Help.DebugLog ("checkAndDownloadWithJsonPath json == "+json);

		mJsonDict = Help.JsonStrTODictionaryWithJson (json);
		Help.DebugLog ("checkAndDownloadWithJsonPath mJsonDict == " + mJsonDict);

		if (mJsonDict != null) {

			bool downLoad = false;
			// Stops at the first missing entry, after which DownLoadOrCopyAssetBundle rescans the
			// whole dictionary.
			foreach (KeyValuePair<string, string> entry in mJsonDict) {  
				
				Help.DebugLog ("otherDictionary=="+mJsonDict.Count);

				var keyStr = entry.Key;
				var valueStr = entry.Value;

				Help.DebugLog ("valueStr==="+valueStr);
				// Keys containing color hold no bundle and are skipped in every scan.
				if(entry.Key.Contains("color"))
				{
					continue;
				}

				if(valueStr.StartsWith("http"))
				{

					string bundleUrl = Help.GetCurrentPlanfromAssetsBundleUrl (valueStr);
					var saveName = Help.GetSaveBundleName(entry.Value);

					Help.DebugLog ("saveName=="+saveName);

					// Suit bundles are checked as directories, other entries as files.
					if(keyStr.Equals("femalesuit")||keyStr.Equals("malesuit"))
					{
						if(!System.IO.Directory.Exists(Help.GetBodyABSaveFolder(saveName) + saveName))
						{
							Help.DebugLog("1 -- 路径不存在 == "+Help.GetBodyABSaveFolder(saveName) + saveName);
							downLoad = true;
							DownLoadOrCopyAssetBundle();
							break;
						}
					}
					else
					{
						if(!Help.HaveFileExistsWithPath(Help.GetBodyABSaveFolder(saveName) + saveName))
						{
							Help.DebugLog("2 -- 路径不存在 == "+Help.GetBodyABSaveFolder(saveName) + saveName);
							downLoad = true;
							DownLoadOrCopyAssetBundle();
							break;
						}
					}



				}
				else
				{							
					// Entries without an http prefix are checked on disk too, but
					// DownLoadOrCopyAssetBundle starts downloads only for http entries. If only
					// such entries are missing, DownLoadCout stays 0 and the end handler gets the
					// dictionary at once.
					var saveName = Help.GetSaveBundleName(entry.Value);
					if(keyStr.Equals("femalesuit")||keyStr.Equals("malesuit"))
					{
						if(!System.IO.Directory.Exists(Help.GetBodyABSaveFolder(saveName) + saveName))
						{
							Help.DebugLog("路径不存在 Help.HaveFileExistsWithPath(Help.GetBodyABSaveFolder(saveName) + saveName == "+Help.HaveFileExistsWithPath(Help.GetBodyABSaveFolder(saveName) + saveName));
							downLoad = true;
							DownLoadOrCopyAssetBundle();
							break;
						}
					}
					else
					{
						if(!Help.HaveFileExistsWithPath(Help.GetBodyABSaveFolder(saveName) + saveName))
						{
							Help.DebugLog("路径不存在 Help.HaveFileExistsWithPath(Help.GetBodyABSaveFolder(saveName) + saveName == "+Help.HaveFileExistsWithPath(Help.GetBodyABSaveFolder(saveName) + saveName));
							downLoad = true;
							DownLoadOrCopyAssetBundle();
							break;
						}
					}


					// Reached only when this entry exists, since a missing one breaks out of the
					// loop first.
					downLoad = false;


				}
			}
	

			// Status 1 is sent only after the downloads have been started.
			if (downLoad) {
				//要更新
				if (mDownLoadStatusHander != null)
				{
					mDownLoadStatusHander(1);
					mDownLoadStatusHander = null;
				}
			}
			else
			{
				//不需要更新
				if (mDownLoadStatusHander != null) {
					mDownLoadStatusHander (0);
					mDownLoadStatusHander = null;
				} else if (mDownLoadEndHander != null) { 
					mDownLoadEndHander (mJsonDict);
					mDownLoadEndHander = null;
				}

			}

		}
		else
		{
			if (mDownLoadStatusHander != null)
			{
				mDownLoadStatusHander(-1);
				mDownLoadStatusHander = null;
			} else if (mDownLoadEndHander != null) {
				mDownLoadEndHander (null);
				mDownLoadEndHander = null;
			}
		}
	}

	/// <summary>
	/// Resets the counters, then starts a download for each http entry whose local copy is missing.
	/// Each counter is raised before its download call, so a result always finds its start already
	/// counted.
	/// </summary>
	private void DownLoadOrCopyAssetBundle()
	{
		DownLoadProgess = 0.0f;
		DownLoadCout = 0f;
		DownLoadAbCount = 0f;
		iDownloadStartCount = 0;

		if (mJsonDict != null) {
			foreach (KeyValuePair<string, string> entry in mJsonDict) {  

				Help.DebugLog ("otherDictionary=="+mJsonDict.Count);

				var keyStr = entry.Key;
				var valueStr = entry.Value;
				Help.DebugLog ("valueStr==="+valueStr);
				if(entry.Key.Contains("color"))
				{
					continue;
				}

				if(valueStr.StartsWith("http"))
				{

					string bundleUrl = Help.GetCurrentPlanfromAssetsBundleUrl (valueStr);

					var saveName = Help.GetSaveBundleName(entry.Value);

					Help.DebugLog ("saveName=="+saveName);


					if(keyStr.Equals("femalesuit")||keyStr.Equals("malesuit"))
					{
						Debug.Log("suitsuitsuitsuit==="+Help.GetBodyABSaveFolder(saveName) + saveName);
						if(!System.IO.Directory.Exists(Help.GetBodyABSaveFolder(saveName) + saveName))
						{
							DownLoadCout ++;
							DownLoadAbCount ++;

							iDownloadStartCount ++;


							// Suit bundles are saved as saveName plus .zip in the folder from
							// GetBodyABSaveFolder(string.Empty), while their presence is checked
							// as a directory.
							Jalnetro.NetWork.NetworkService.DownloadFileForOtherCharater ( bundleUrl, entry,
								new System.Action<Dictionary<string,  object> >(AssetBunldeDownLoadResult),
								new System.Action<float>(AssetBunldeLoadProgess),
								Jalnetro.NetWork.ProgessType.augmenter,
								Help.GetBodyABSaveFolder(string.Empty),
								saveName+".zip"
							);
						}
					}
					else
					{
						Debug.Log("NotNotNotNotNotsuitsuitsuitsuit==="+Help.GetBodyABSaveFolder(saveName) + saveName);
						if(!Help.HaveFileExistsWithPath(Help.GetBodyABSaveFolder(saveName) + saveName))
						{
							DownLoadCout ++;
							DownLoadAbCount ++;

							iDownloadStartCount ++;


							Jalnetro.NetWork.NetworkService.DownloadFileForOtherCharater ( bundleUrl, entry,
								new System.Action<Dictionary<string,  object> >(AssetBunldeDownLoadResult),
								new System.Action<float>(AssetBunldeLoadProgess),
								Jalnetro.NetWork.ProgessType.augmenter,
								Help.GetBodyABSaveFolder(string.Empty),
								saveName
							);
						}
					}


				}
			}


			// No http entry was missing, so no download result will ever end the check, and
			// success is reported here.
			if (DownLoadCout == 0) {
				Help.DebugLog ("回传TRUE给native");
				if (mDownLoadEndHander != null) {
					mDownLoadEndHander (mJsonDict);
					mDownLoadEndHander = null;
				}
			}

		}

	}


	/// <summary>
	/// Counts the result first, so a failed download still lowers the pending count. A missing
	/// RESULT key, a timeout, or any value other than SUCCES sends null to the end handler and
	/// clears it, so later results have no handler to report success to.
	/// </summary>
	private void AssetBunldeDownLoadResult (Dictionary<string, object> resultDic)
	{
		iDownloadStartCount--;

		if(resultDic.ContainsKey(Help.RESULT))
		{
			Help.DebugLog ("3 AssetBunldeDownLoadResult == "+resultDic[Help.RESULT]);

			if (resultDic[Help.RESULT].Equals(Help.TIMEOUT) || resultDic[Help.RESULT].Equals(Help.ConnectionTimedOut) )
			{

				if (mDownLoadEndHander != null) {
					mDownLoadEndHander(null);
					mDownLoadEndHander = null;
				}

				Help.DebugLog ("4 AssetBunldeDownLoadResult == Time Out");
				return;
			}
			else if (!resultDic[Help.RESULT].Equals(Help.SUCCES)) 
			{
				//Assetbunle 下载不成功
				if (mDownLoadEndHander != null) {
					mDownLoadEndHander (null);
					mDownLoadEndHander = null;
				}
				Help.DebugLog ("5 AssetBunldeDownLoadResult == Not SUCCES ");
				return;
			}
			Help.DebugLog ("6 AssetBunldeDownLoadResult == SUCCES ");
		}
		else
		{
			if (mDownLoadEndHander != null) {
				mDownLoadEndHander (null);
				mDownLoadEndHander = null;
			}
			return;
		}

		 
		// The last result triggers the final check: with two downloads, the first success leaves 1
		// and only the second reaches 0.
		if (iDownloadStartCount <= 0) {

			//表示所有特征包都下载下来了
			autoCheckEnd();
		}

	}

	/// <summary>
	/// Reports the summed values divided by the download count. For two downloads whose callbacks
	/// have passed 0.4 and 0.6, it sends 1.0 / 2 = 0.5.
	/// </summary>
	private void AssetBunldeLoadProgess(float progess)
	{
		DownLoadProgess += progess;
		Help.DebugLog ("人物特征资源下载=="+DownLoadProgess);
		Help.DebugLog ("DownLoadCout=="+DownLoadCout);
		if (mDownLoadProgressHander != null) {
			mDownLoadProgressHander( (DownLoadProgess/DownLoadCout));
		}
	}

	/// <summary>
	/// Rechecks the disk rather than relying on the download results, then sends the dictionary or
	/// null to the end handler.
	/// </summary>
	void autoCheckEnd()
	{
		if (checkDownloadSourceRight (mJsonDict)) {
			if (mDownLoadEndHander != null) {
				mDownLoadEndHander (mJsonDict );
				mDownLoadEndHander = null;
			}
		} else {
			if (mDownLoadEndHander != null) {
				mDownLoadEndHander (null);
				mDownLoadEndHander = null;
			}
		}

	}


	/// <summary>
	/// Returns false when an http entry's local file or suit directory is missing, and true
	/// otherwise, including for an empty dictionary. Entries without http are not checked.
	/// </summary>
	private bool checkDownloadSourceRight(Dictionary<string, string> otherCharacrDictionary)
	{

		bool result = false;
		foreach (KeyValuePair<string, string> entry in otherCharacrDictionary) {  

			Help.DebugLog ("otherDictionary=="+otherCharacrDictionary.Count);

			var keyStr = entry.Key;
			var valueStr = entry.Value;
			Help.DebugLog ("valueStr==="+valueStr);
			if(entry.Key.Contains("color"))
			{
				continue;
			}

			if(valueStr.StartsWith("http"))
			{

				string bundleUrl = Help.GetCurrentPlanfromAssetsBundleUrl (valueStr);

				var saveName = Help.GetSaveBundleName(entry.Value);

				Help.DebugLog ("saveName=="+saveName);

				if(keyStr.Equals("femalesuit")||keyStr.Equals("malesuit"))
				{
					if(!System.IO.Directory.Exists(Help.GetBodyABSaveFolder(saveName) + saveName))
					{
						Help.DebugLog("1 -checkDownloadSourceRight- 路径不存在 == "+Help.GetBodyABSaveFolder(saveName) + saveName);
						result = true;
						break;
					}
				}
				else
				{
					if(!Help.HaveFileExistsWithPath(Help.GetBodyABSaveFolder(saveName) + saveName))
					{
						Help.DebugLog("2 -checkDownloadSourceRight- 路径不存在 == "+Help.GetBodyABSaveFolder(saveName) + saveName);
						result = true;
						break;
					}
				}



			}
			else
			{							
				result = false;


			}
		}

		// result marks a missing entry, so it is negated.
		return !result;

	}



}
