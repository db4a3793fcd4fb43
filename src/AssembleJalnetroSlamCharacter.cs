/*
 * Builds a character from a dictionary of per-part asset names. It first sets a skin colour, then
 * starts one asset-loading coroutine per non-colour entry through Help.StartAssembleCharacter and
 * counts each start. Every load reports back through HanderAssembleCharacterItemBack, which
 * decrements the count. Once the count reaches zero, it invokes the stored completion action once
 * and clears it.
 */
using System.Collections;
using System.Collections.Generic;
using Jalnetro.Characters;
using Jalnetro.Resources;
using UnityEngine;

public class AssembleJalnetroSlamCharacter : MonoBehaviour {

  public Character        _Character;
  public Sex              MysSex;//性别
  public AssembleDoubleCharacter assembleDoubleCharacter;
  /// <summary>
  /// Loads started but not yet reported back; incremented before each coroutine starts and
  /// decremented in the callback.
  /// </summary>
  private int mIRenderCount;//已经加載次数

  public System.Action mAssembleCreaterEnd;
  void Start() {
    // Fixed placement: scaled 50 times, turned 180 degrees about Y and centred on the parent.
    this.transform.localScale = new Vector3(50f, 50f, 50f);
    this.transform.localEulerAngles = new Vector3(0, 180, 0);
    this.transform.localPosition = new Vector3(0, 0, 0);
  }

  IEnumerator startAssemSlam() {
    yield return null;
  }

  /// <summary>
  /// A null handle keeps any completion action already stored. If every entry is a colour, no load
  /// starts and the action is not invoked here.
  /// </summary>
  public void StartAssembleJalnetroSlam(Dictionary<string, string> characterDictionary, System.Action handle) {
    if (handle != null) {
      mAssembleCreaterEnd = handle;
    }

    //colorSkin设置颜色
    string strColorKey = MysSex + AssetType.skincolor.ToString();
    if (characterDictionary.ContainsKey(strColorKey)) {
      string mstrColorValue = characterDictionary[strColorKey];
      Help.DebugLog("AssetType.skincolor == "+mstrColorValue);
      Singleton.GetInstance().mMySkinColor = Help.StringTOColol(mstrColorValue);
    } else {
      Singleton.GetInstance().mMySkinColor = new Color(243f / 255f, 203f / 255f, 202f / 255f, 1);
    }
	
	 if (characterDictionary.Count>0) {
      foreach (KeyValuePair<string, string> entry in characterDictionary) {//给cha设置mesh数据
        string bodyname = entry.Value;
        string strbundleAssetBundleName = bodyname;
        if (strbundleAssetBundleName.StartsWith("http")) {
          Help.DebugLog("我的配置mesh==" + strbundleAssetBundleName);
          strbundleAssetBundleName = Help.GetCurrentAssetBunldeName(strbundleAssetBundleName);
        }

        Help.DebugLog("保存key==" + entry.Key + "     保存value==" + entry.Value);
        // Keys must begin with the sex name and the rest must name an AssetType, otherwise
        // Enum.Parse throws; a key shorter than that prefix makes Substring throw.
        string typeName = entry.Key.Substring(MysSex.ToString().Length);
        Help.DebugLog("sp====" + typeName);
        if (typeName.Contains("color")) continue;//是颜色继续执行
        AssetType bodyType = (AssetType)System.Enum.Parse(typeof(AssetType), typeName);
        BodyTypeData bodyTypeData = new BodyTypeData();
        bodyTypeData._assetType = bodyType;
        bodyTypeData._character = this._Character;
        bodyTypeData._assetBundleName = strbundleAssetBundleName;
        bodyTypeData._sex = MysSex.ToString();
        bodyTypeData._assetBundleSaveName = Help.GetSaveBundleName(bodyname);
        bodyTypeData._color = Help.GetColorByType(bodyType, MysSex, characterDictionary);
        bodyTypeData.bOtherBody = false;
        bodyTypeData.MyHanderAssembleCharacterItemBack = HanderAssembleCharacterItemBack;
        mIRenderCount++;
        StartCoroutine(Help.StartAssembleCharacter(bodyTypeData));
      }
    }
  }


  /// <summary>
  /// 加载完单个素材回调
  /// </summary>
  private void HanderAssembleCharacterItemBack(BodyTypeData handerBodyTypeData) {
    mIRenderCount--;
	Help.DebugLog("RRRRRRRRRRRR===="+handerBodyTypeData);
    if (mIRenderCount<=0) {//说明都已经加载完毕
      if (mAssembleCreaterEnd != null) {
        mAssembleCreaterEnd();
        mAssembleCreaterEnd = null;
      }
    }
  }
  // Update is called once per frame
  void Update() {

  }


}
