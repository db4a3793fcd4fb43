/*
 * A MonoBehaviour with two public string dictionaries, a private string dictionary and three
 * private float fields. Start, SendJson and each private handler have empty bodies, so calling any
 * of them has no effect.
 */
using UnityEngine;
using Jalnetro.Characters;
using Jalnetro.NetWork;
using System.Collections.Generic;
using Jalnetro.Resources;
using LitJson;
public class InitCharacer : MonoBehaviour
{

    public Dictionary<string, string> FemaleInitDictionary;
    public Dictionary<string, string> MaleiniDictionary;


    Dictionary<string, string> charatreDictionary = new Dictionary<string, string>();

    private float DownLoadProgess;
    private float DownLoadCout;
    private float DownLoadAbCount;

    void Start()
    {
    }

    public void SendJson(string json)
    {
    }

    private void CopyOtherDefaultAssetBundle(Dictionary<string, string> othDictionary)
    {
    }

    private void CopyDefaultAssetBundle()
    {
    }

    private void GetCharaterJsonDic()
    {
    }

    private void AssetBunldeDownLoadResult(Dictionary<string, object> resultDic)
    {
    }

    private void AssetBunldeLoadProgess(float progess)
    {
    }

    private void CopyZipFileToDocment(string zipName)
    {
    }

    private void CopyAssetbundleToDocment(string ab_name)
    {
    }
}
