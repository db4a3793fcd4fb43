/*
 * Assembles another character from a dictionary the caller passes in, writing nothing to
 * PlayerPrefs. StartAssembleOtherCharater stores the callback and sets the shared other-skin
 * color. For each other AssetType found under sex plus type name, it starts an assembly coroutine
 * marked bOtherBody and counts it. Each part's callback lowers the count, and the stored callback
 * fires at zero or below.
 */
using UnityEngine;
using Jalnetro.Characters;
using Jalnetro.NetWork;
using System.Collections.Generic;
using Jalnetro.Resources;
using System;
using LitJson;
public class OtherInitAssembleCharacter : MonoBehaviour
{
    public Character _Character;
    public Sex MysSex = Sex.female;
    int mIRenderCount = 0;
    public AssembleDoubleCharacter assembleDoubleCharacter;
    void Start()
    {
        // The object must sit two levels below a parent, because transform.parent.parent is read
        // here without a check.
        GameObject parentRoot = transform.parent.parent.gameObject;
        if (parentRoot != null)
        {
            assembleDoubleCharacter = parentRoot.GetComponent<AssembleDoubleCharacter>();
        }
    }
    public Action mAssembleCreaterEnd;
    /// <summary>
    /// 创建其他chacter
    /// </summary>

    public void StartAssembleOtherCharater(Dictionary<string, string> characterDictionary, Action handle)
    {
        if (handle != null)
        {
            mAssembleCreaterEnd = handle;
        }
        GameObject parentRoot = transform.parent.parent.gameObject;
        if (parentRoot != null)
        {
            assembleDoubleCharacter = parentRoot.GetComponent<AssembleDoubleCharacter>();
        }

        // With female the key is "femaleskincolor"; that entry sets mOtherSkinColor instead of
        // loading a part.
        string skinkey = MysSex.ToString() + AssetType.skincolor.ToString();
        if (characterDictionary.ContainsKey(skinkey))
        {
            string skinvalue = characterDictionary[skinkey];
            Debug.LogError("StartAssembleJalnetroSlam.skincolor == " + skinvalue);
            Singleton.GetInstance().mOtherSkinColor = Help.StringTOColol(skinvalue);
        }
        else
        {
            Singleton.GetInstance().mOtherSkinColor = new Color(0.9529412f, 0.7960785f, 0.7921569f, 1.0f);
        }

        string[] asserType = System.Enum.GetNames(typeof(AssetType));
        foreach (string item in asserType)
        {
            string key = MysSex + item;
            if (item.Equals(AssetType.skincolor.ToString()))
            {
                continue;
            }
            // With no matching entries nothing starts, and this method never calls
            // mAssembleCreaterEnd.
            if (characterDictionary.ContainsKey(key))
            {
                string currentMesh = characterDictionary[key];
                string assetBunldeValue = currentMesh;
                // Only values starting with "http" are converted through Help; any other value is
                // used as the bundle name as it is. The save name always comes from the raw value.
                if (assetBunldeValue.StartsWith("http"))
                {
                    Debug.Log("我的配置mesh==" + assetBunldeValue);
                    assetBunldeValue = Help.GetCurrentAssetBunldeName(assetBunldeValue);
                }
                AssetType currentType = (AssetType)Enum.Parse(typeof(AssetType), item);
                BodyTypeData myBodyData = new BodyTypeData();
                myBodyData._assetType = currentType;
                myBodyData._character = _Character;
                myBodyData._assetBundleName = assetBunldeValue;
                myBodyData._sex = MysSex.ToString();
                myBodyData._assetBundleSaveName = Help.GetSaveBundleName(currentMesh);
                myBodyData._color = Help.GetColorByType(currentType,MysSex, characterDictionary);
                myBodyData.bOtherBody = true;
                myBodyData.MyHanderAssembleCharacterItemBack = HanderAssembleCharacterItemBack;
                // Counted before StartCoroutine, which runs up to the first yield at once, so a
                // part that calls back straight away cannot end assembly early.
                mIRenderCount++;
                StartCoroutine(Help.StartAssembleCharacter(myBodyData));
            }

        }
    }

    /// <summary>
    /// Fires the stored callback once every started part has reported back.
    /// </summary>
    void HanderAssembleCharacterItemBack(BodyTypeData handerBodyTypeData)
    {
        mIRenderCount--;
        Help.DebugLog("RRRRRRRRRRRR====" + handerBodyTypeData);

        if (mIRenderCount <= 0)
        {
            if (mAssembleCreaterEnd!=null)
            {
                mAssembleCreaterEnd();
            }
        }
    }
   /// <summary>
   /// Fills a new dictionary through Help.JsonToDictionary and logs how many entries it received.
   /// </summary>
   public void ReadCharacterJson()
    {
        Dictionary<string, string> characterDictionary = new Dictionary<string, string>();
        Help.JsonToDictionary(characterDictionary);
        Debug.Log("我的配置信息=" + characterDictionary.Count);
    }

    void Update()
    {

    }

}
