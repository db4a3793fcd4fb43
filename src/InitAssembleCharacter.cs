/*
 * Assembles the local player's character model from a downloaded profile. StartAssembleCharacter
 * stores a completion callback, looks up an AssembleDoubleCharacter on the grandparent object, and
 * passes the path from Help.getMyJsonPath to CheckDownloadCenter with downloadCenterMyJsonEnd as
 * the handler. That handler sets the shared skin color and copies every profile entry into
 * PlayerPrefs. For each other AssetType stored under sex plus type name, it builds a BodyTypeData,
 * starts an assembly coroutine and counts it in mIRenderCount. Each part's callback lowers the
 * count, and the stored callback fires when it runs out. SaveCharacterJson and
 * GetCharacterDictionary read the same PlayerPrefs keys back.
 */
using UnityEngine;
using Jalnetro.Characters;
using Jalnetro.NetWork;
using System.Collections.Generic;
using Jalnetro.Resources;
using System;
using LitJson;
public class InitAssembleCharacter : MonoBehaviour
{
    public Character _Character;
    /// <summary>
    /// Picks which keys are read: the enum name is joined directly to an AssetType name, so female
    /// with skincolor gives the key "femaleskincolor".
    /// </summary>
    public Sex MysSex = Sex.female;
    /// <summary>
    /// Parts started and not yet reported back; HanderAssembleCharacterItemBack counts it down.
    /// </summary>
    int mIRenderCount = 0;
    public AssembleDoubleCharacter assembleDoubleCharacter;
    void Start()
    {
    }
    /// <summary>
    /// Invoked once assembly finishes or the profile download fails.
    /// </summary>
    public Action mAssembleCreaterEnd;
    /// <summary>
    /// 开始组装人物模型
    /// </summary>
    public void StartAssembleCharacter(Action handle)
    {
        // A null handle keeps any callback set earlier, which is how the L-key restart in Update
        // reuses it.
        if (handle!=null)
        {
            mAssembleCreaterEnd = handle;
        }
        // Both parent levels are checked before reading the grandparent; without them,
        // assembleDoubleCharacter keeps its previous value.
        if (transform.parent!=null&&transform.parent.parent!=null)
        {
            GameObject parentRoot = transform.parent.parent.gameObject;
            if (parentRoot!=null)
            {
                assembleDoubleCharacter = parentRoot.GetComponent<AssembleDoubleCharacter>();
            }
        }
        string filePath = Help.getMyJsonPath();
        CheckDownloadCenter checkDownload = new CheckDownloadCenter();
        // Assembly continues in downloadCenterMyJsonEnd when this call invokes it with the profile
        // dictionary.
        checkDownload.checkAndDownloadWithJsonPath(filePath,null,null, downloadCenterMyJsonEnd);
    }
    private void downloadCenterMyJsonEnd(Dictionary<string,string> characterDictionary)
    {
        // A failed profile download leaves nothing to assemble: assembly ends here.
        if (characterDictionary == null)
        {
            if (mAssembleCreaterEnd != null)
            {
                mAssembleCreaterEnd();
            }
            return;
        }

        // The skin color is kept as a color value rather than a mesh, so it is read here before
        // the part loop.
        string skinkey = MysSex.ToString() + AssetType.skincolor.ToString();
        if (characterDictionary.ContainsKey(skinkey))
        {
            string skinvalue = characterDictionary[skinkey];
            Debug.LogError("AssetType.skincolor == " + skinvalue);
            // Writes the color to the shared Singleton so other code can read the player's skin
            // color.
            Singleton.GetInstance().mMySkinColor = Help.StringTOColol(skinvalue);
        }
        else
        {
            // A fixed fallback color, used when the profile has no skin entry for this sex.
            Singleton.GetInstance().mMySkinColor =  new Color(0.9529412f, 0.7960785f, 0.7921569f, 1.0f);
        }

        // Copying must come before the part loop, because that loop reads PlayerPrefs, not the
        // dictionary. A key saved in an earlier run and missing from this profile is therefore
        // still assembled.
        if (characterDictionary.Count > 0)
        {
            //保存我的json配置信息
            foreach (KeyValuePair<string, string> keypair in characterDictionary)
            {
                Debug.Log("保存key==" + keypair.Key + "     保存value==" + keypair.Value);
                PlayerPrefs.SetString(keypair.Key, keypair.Value);
            }
        }

        // Walks every AssetType by name so each one can be turned into a PlayerPrefs key.
        string[] asserType = System.Enum.GetNames(typeof(AssetType));
        foreach (string item in asserType)
        {

            string key = MysSex + item;
            // The skin color was already applied above and has no bundle to load.
            if (item.Equals(AssetType.skincolor.ToString()))
            {
                continue;
            }
            if (PlayerPrefs.HasKey(key))
            {
                string currentMesh = PlayerPrefs.GetString(key);
                // The stored value is turned into a bundle name by Help; the raw value also gives
                // the save name below.
                string assetBunldeValue = Help.GetCurrentAssetBunldeName(currentMesh);
                AssetType currentType = (AssetType)Enum.Parse(typeof(AssetType), item);
                BodyTypeData myBodyData = new BodyTypeData();
                myBodyData._assetType = currentType;
                myBodyData._character = _Character;
                myBodyData._assetBundleName = assetBunldeValue;
                myBodyData._sex = MysSex.ToString();
                myBodyData._assetBundleSaveName = Help.GetSaveBundleName(currentMesh);
                // Part colors come from the downloaded dictionary, not from PlayerPrefs.
                myBodyData._color = Help.GetColorByType(currentType,MysSex, characterDictionary);
                myBodyData.bOtherBody = false;
                myBodyData.MyHanderAssembleCharacterItemBack = HanderAssembleCharacterItemBack;
             
                // Counting before StartCoroutine matters. StartCoroutine runs the coroutine up to
                // its first yield at once, so a part that calls back straight away would otherwise
                // drop the count to zero early.
                mIRenderCount++;
                StartCoroutine(Help.StartAssembleCharacter(myBodyData));
                //要更新的初始化检查表
                Help.SaveInitAssets(assetBunldeValue, MysSex.ToString(), currentType);
            }
        }
        // No part was started, so none will call back: assembly ends here.
        if (mIRenderCount == 0 && mAssembleCreaterEnd != null)
        {
            mAssembleCreaterEnd();
        }
    }

    /// <summary>
    /// Runs once per finished part and fires the completion callback when the count reaches zero or
    /// below. If no part was started, downloadCenterMyJsonEnd fires the callback instead.
    /// </summary>
    void HanderAssembleCharacterItemBack(BodyTypeData handerBodyTypeData)
    {
        mIRenderCount--;
        Help.DebugLog("HanderAssembleCharacterItemBack == ");
        if (mIRenderCount <= 0)
        {
            if (mAssembleCreaterEnd!=null)
            {
                mAssembleCreaterEnd();
            }
        }
    }

    /// <summary>
    /// Gathers every AssetType key for this sex found in PlayerPrefs, skin color included, and
    /// passes the dictionary to Help.DictionaryToJson. Enum names are distinct, so Add never meets
    /// a duplicate key.
    /// </summary>
    public void SaveCharacterJson()
    {
        Debug.Log("保存人物信息特征");
        Dictionary<string, string> mySaveDictionary = new Dictionary<string, string>();
        string[] asserType = System.Enum.GetNames(typeof(AssetType));
        foreach (string item in asserType)
        {
            string key = MysSex + item;
            Debug.Log("jsonkey=="+key);
            if (PlayerPrefs.HasKey(key))
            {
                string currentMesh = PlayerPrefs.GetString(key);
                mySaveDictionary.Add(key, currentMesh);

                Debug.Log("添加json字典数据");
            }
        }
        Help.DictionaryToJson(mySaveDictionary);
    }

   /// <summary>
   /// Collects the same keys as SaveCharacterJson but returns them. The result is empty when
   /// nothing is stored for this sex.
   /// </summary>
   public Dictionary<string, string> GetCharacterDictionary()
    {
        Dictionary<string, string> mySaveDictionary = new Dictionary<string, string>();
        string[] asserType = System.Enum.GetNames(typeof(AssetType));
        foreach (string item in asserType)
        {
            string key = MysSex + item;
            if (PlayerPrefs.HasKey(key))
            {
                string currentMesh = PlayerPrefs.GetString(key);
                mySaveDictionary.Add(key, currentMesh);
            }
        }
        return mySaveDictionary;
    }
   /// <summary>
   /// Fills a new dictionary through Help.JsonToDictionary and logs how many entries it received.
   /// </summary>
   public void ReadCharacterJson()
    {
        Dictionary<string,string> characterDictionary = new Dictionary<string, string>();
        Help.JsonToDictionary(characterDictionary);
        Debug.Log("我的配置信息="+characterDictionary.Count);
    }
   

    void Update()
    {
        // Releasing L restarts assembly with a null handle, so the earlier completion callback
        // stays in place.
        if (Input.GetKeyUp(KeyCode.L))
        {
            StartAssembleCharacter(null);

        }
    }

}
