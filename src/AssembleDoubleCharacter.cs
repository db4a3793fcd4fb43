/*
 * Builds two characters side by side. Once the other user's asset bundles are downloaded, the
 * local character is instantiated under L_Character and assembled. Only after that assembly
 * finishes is the other character instantiated under R_Character and assembled from the downloaded
 * dictionary. Each character's prefab is chosen by whether its dictionary has a "femalehead" key.
 * The stored handler fires when the other character is done, or at once if it already exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssembleDoubleCharacter : MonoBehaviour
{
    public GameObject selfPrefab_boy;
    public GameObject selfPrefab_girl;
    public GameObject otherPrefab_boy;
    public GameObject otherPrefab_girl;

    public Transform L_Character;
    public Transform R_Character;
    private GameObject selfObj;
    private GameObject otherObj;
    private Dictionary<string, string> otherCharacrDictionary;
    private Dictionary<string, string> selfJsonDictionary;


    float DownLoadProgess;
    float DownLoadCout;
    float DownLoadAbCount;
    public GameObject testPrefabGameObject;
    /// <summary>
    /// Kept across calls, so a later call with a null handler reuses the one stored earlier.
    /// </summary>
    public Action otherCharacterCreateHander = null;
    /// <summary>
    /// Set by the download callback and read when the other character is assembled, so it must be
    /// filled before AssembMyCharatorEnd runs.
    /// </summary>
    private Dictionary<string, string> mOtherDictionary;

    const int FRAME_RATE = 15;
    const int TEXTURE_WIDTH = 450;
    const int TEXTURE_HEIGHT = 450;

    string currGifName;
    string currSaveGifFolder;
    AssetBundle currgifBundle;

    void Start()
    {

    }

    public void initOtherCharacter(string otherJsonPath, Action hander)
    {
        if (hander != null)
        {
            otherCharacterCreateHander = hander;
        }

        // An existing other character means assembly already ran, so the handler is invoked
        // without downloading again.
        if (otherObj)
        {
            otherCharacterCreateHander();
            return;
        }

        CheckDownloadCenter checkDownloadCenter = new CheckDownloadCenter();
        // The download result arrives in HanderOtherAssetBundleDownLoad, and a null dictionary
        // ends the chain there.
        checkDownloadCenter.checkAndDownloadWithJsonPath(otherJsonPath, null, null, HanderOtherAssetBundleDownLoad);
    }



    void HanderOtherAssetBundleDownLoad(Dictionary<string, string> otherDictionary)
    {

        if (otherDictionary != null)
        {
            mOtherDictionary = otherDictionary;
            CreateOtherUser(mOtherDictionary);
        }
    }



    void CreateOtherUser(Dictionary<string, string> otherDictionary)
    {

        if (otherObj)
        {
            return;
        }
        // The local character's dictionary is built on first use and reused on later calls.
        if (selfJsonDictionary == null)
        {
            GetSelfJsonDictionary();
        }

        InitSelfCharacter(selfJsonDictionary);
    }

    void AssembOtherCharactorEnd()
    {
        otherCharacterCreateHander();
    }





    /// <summary>
    /// 初始化自己的角色
    /// </summary>
    void InitSelfCharacter(Dictionary<string, string> selfDictionary)
    {
        if (selfObj == null)
        {
            // A "femalehead" key picks the girl prefab; any other content, including an empty
            // dictionary, picks the boy prefab.
            if (selfDictionary.ContainsKey("femalehead"))
            {
                selfObj = Instantiate(selfPrefab_girl);

            }
            else
            {
                selfObj = Instantiate(selfPrefab_boy);
            }
        }

        InitAssembleCharacter initCharacter = selfObj.gameObject.GetComponent<InitAssembleCharacter>();
        // The other character's assembly starts from this completion callback, so the two
        // characters are assembled one after the other.
        initCharacter.StartAssembleCharacter(AssembMyCharatorEnd);

        selfObj.transform.parent = L_Character;
    }

    void AssembMyCharatorEnd()
    {
        if (otherObj == null)
        {
            if (mOtherDictionary.ContainsKey("femalehead"))
            {
                otherObj = Instantiate(otherPrefab_girl);

            }
            else
            {
                otherObj = Instantiate(otherPrefab_boy);
            }
        }
        
        otherObj.transform.parent = R_Character;
        OtherInitAssembleCharacter otherInitCharacter = otherObj.GetComponent<OtherInitAssembleCharacter>();
        // AssembOtherCharactorEnd is the final step and invokes the stored handler.
        otherInitCharacter.StartAssembleOtherCharater(mOtherDictionary, AssembOtherCharactorEnd);
    }


    void GetSelfJsonDictionary()
    {
        selfJsonDictionary = new Dictionary<string, string>();
        Help.JsonToDictionary(selfJsonDictionary);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
