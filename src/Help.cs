using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Jalnetro.Characters;
using Jalnetro.Resources;
using LitJson;
using UnityEngine;

/// <summary>
/// Shared helpers for the character packages: the user's character JSON, package names and
/// folders, colours, the bundle caches and the assembly of one part.
///
/// The character JSON is one flat object of strings: keys "&lt;sex&gt;&lt;AssetType&gt;" (e.g.
/// "femalehead") hold a package URL or name, keys "&lt;sex&gt;&lt;AssetType&gt;color" (and
/// "&lt;sex&gt;skincolor") hold a colour "r,g,b,a" (floats 0 to 1, alpha optional).
/// </summary>
public static class Help
{
    /// <summary>
    /// Key of the result in the download result dictionary, and its values.
    /// </summary>
    public const string RESULT = "result";
    public const string SUCCES = "success";
    public const string TIMEOUT = "timeout";
    public const string ConnectionTimedOut = "connection timed out";

    /// <summary>
    /// PlayerPrefs int key, set to 1 when the character has changed.
    /// </summary>
    public const string CHARATER_IS_CHANGE = "CHARATER_IS_CHANGE";

    /// <summary>
    /// File name of the user's character JSON in the host's user-info folder.
    /// </summary>
    private const string MY_JSON_NAME = "character.json";

    /// <summary>
    /// PlayerPrefs key prefix under which SaveInitAssets records a part's first package.
    /// </summary>
    private const string INIT_ASSET_KEY = "init";

    private const string ZIP_EXTENSION = ".zip";

    // Loaded bundles by file path: feature packages, and scenario ("player") bundles.
    private static Dictionary<string, AssetBundle> sAssetBundles = new Dictionary<string, AssetBundle>();
    private static Dictionary<string, AssetBundle> sPlayerBundles = new Dictionary<string, AssetBundle>();

    public static void DebugLog(string message)
    {
        Debug.Log(message);
    }

    #region character JSON

    public static string getMyJsonPath()
    {
        return Path.Combine(HomeNative._getCurrentUserInfoFolder(), MY_JSON_NAME);
    }

    /// <summary>
    /// Adds the entries of the user's character JSON to dic. A missing or unreadable JSON adds
    /// nothing.
    /// </summary>
    public static void JsonToDictionary(Dictionary<string, string> dic)
    {
        Dictionary<string, string> saved = JsonStrTODictionaryWithJson(JsonCheck(getMyJsonPath()));
        if (saved == null)
        {
            return;
        }
        foreach (KeyValuePair<string, string> entry in saved)
        {
            dic[entry.Key] = entry.Value;
        }
    }

    /// <summary>
    /// Writes dic as the user's character JSON, replacing the old one.
    /// </summary>
    public static void DictionaryToJson(Dictionary<string, string> dic)
    {
        Utils.FileUtility.WriteText(getMyJsonPath(), JsonMapper.ToJson(dic));
    }

    /// <summary>
    /// The text of the file at jsonPath; empty when there is no such file.
    /// </summary>
    public static string JsonCheck(string jsonPath)
    {
        if (string.IsNullOrEmpty(jsonPath) || !File.Exists(jsonPath))
        {
            return string.Empty;
        }
        return File.ReadAllText(jsonPath);
    }

    /// <summary>
    /// Parses a flat JSON object into key/value strings; null when json is empty or not a JSON
    /// object.
    /// </summary>
    public static Dictionary<string, string> JsonStrTODictionaryWithJson(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            JsonData data = JsonMapper.ToObject(json);
            if (data == null || !data.IsObject)
            {
                return null;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (string key in data.Keys)
            {
                dic[key] = data[key] == null ? string.Empty : data[key].ToString();
            }
            return dic;
        }
        catch (Exception e)
        {
            Debug.LogError("Character JSON is not valid : " + e.Message);
            return null;
        }
    }

    #endregion

    #region package names and folders

    /// <summary>
    /// The on-disk name of a package: the last part of a URL or path, without a query and without
    /// ".zip" (a suit is saved as a folder of that name). A plain name is kept as it is.
    /// </summary>
    public static string GetSaveBundleName(string urlOrValue)
    {
        string name = urlOrValue;
        int query = name.IndexOf('?');
        if (query >= 0)
        {
            name = name.Substring(0, query);
        }
        name = name.Substring(name.LastIndexOf('/') + 1);
        if (name.EndsWith(ZIP_EXTENSION))
        {
            name = name.Substring(0, name.Length - ZIP_EXTENSION.Length);
        }
        return name;
    }

    /// <summary>
    /// The bundle name of a package, which is also the name of the asset in it: the same as its
    /// save name.
    /// </summary>
    public static string GetCurrentAssetBunldeName(string urlOrValue)
    {
        return GetSaveBundleName(urlOrValue);
    }

    /// <summary>
    /// The host's package folder, ending in a separator. Every package is saved in it, so
    /// saveName does not change it.
    /// </summary>
    public static string GetBodyABSaveFolder(string saveName)
    {
        string folder = HomeNative._getCurrentFeatureSaveBundleFolder();
        if (!string.IsNullOrEmpty(folder) && !folder.EndsWith("/"))
        {
            folder += "/";
        }
        return folder;
    }

    /// <summary>
    /// The URL to download a package from for this platform. One set of packages serves every
    /// platform here, so it is the URL itself.
    /// </summary>
    public static string GetCurrentPlanfromAssetsBundleUrl(string url)
    {
        return url;
    }

    public static bool HaveFileExistsWithPath(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// Records the package a part was first assembled with, under "init&lt;sex&gt;&lt;type&gt;".
    /// </summary>
    public static void SaveInitAssets(string bundleName, string sex, AssetType type)
    {
        PlayerPrefs.SetString(INIT_ASSET_KEY + sex + type, bundleName);
    }

    #endregion

    #region colours

    /// <summary>
    /// Parses "r,g,b" or "r,g,b,a" (floats 0 to 1, alpha 1 when left out). Anything else gives
    /// white and an error log.
    /// </summary>
    public static Color StringTOColol(string value)
    {
        string[] parts = (value ?? string.Empty).Split(',');
        float[] c = { 1f, 1f, 1f, 1f };
        bool valid = parts.Length == 3 || parts.Length == 4;
        for (int i = 0; valid && i < parts.Length; i++)
        {
            valid = float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out c[i]);
        }
        if (!valid)
        {
            Debug.LogError("Colour is not \"r,g,b,a\" : " + value);
            return new Color(1f, 1f, 1f, 1f);
        }
        return new Color(c[0], c[1], c[2], c[3]);
    }

    /// <summary>
    /// The colour of a part from the "&lt;sex&gt;&lt;type&gt;color" key; white when there is none.
    /// </summary>
    public static Color GetColorByType(AssetType type, Sex sex, Dictionary<string, string> dic)
    {
        string key = sex.ToString() + type.ToString() + "color";
        if (dic != null && dic.ContainsKey(key))
        {
            return StringTOColol(dic[key]);
        }
        return new Color(1f, 1f, 1f, 1f);
    }

    #endregion

    #region bundle caches

    /// <summary>
    /// The feature package at filePath, loaded once and kept until clearAllBundleListSource; null
    /// when it cannot be loaded.
    /// </summary>
    public static AssetBundle getAssetBundle(string abName, string filePath)
    {
        return GetBundle(sAssetBundles, filePath);
    }

    /// <summary>
    /// The scenario bundle at filePath, loaded once and kept until clearPlayerBundleListSource or
    /// clearAllBundleListSource; null when it cannot be loaded.
    /// </summary>
    public static AssetBundle getPlayerBundle(string abName, string filePath)
    {
        return GetBundle(sPlayerBundles, filePath);
    }

    /// <summary>
    /// Unloads the scenario bundles, keeping what was taken from them (scenario copies still
    /// playing), and forgets them.
    /// </summary>
    public static void clearPlayerBundleListSource()
    {
        Unload(sPlayerBundles, false);
    }

    /// <summary>
    /// Unloads every cached bundle together with what was taken from it, and forgets them.
    /// </summary>
    public static void clearAllBundleListSource()
    {
        Unload(sPlayerBundles, true);
        Unload(sAssetBundles, true);
    }

    private static AssetBundle GetBundle(Dictionary<string, AssetBundle> cache, string filePath)
    {
        AssetBundle bundle;
        if (cache.TryGetValue(filePath, out bundle) && bundle != null)
        {
            return bundle;
        }
        bundle = AssetBundle.LoadFromFile(filePath);
        if (bundle != null)
        {
            cache[filePath] = bundle;
        }
        else
        {
            cache.Remove(filePath);
        }
        return bundle;
    }

    private static void Unload(Dictionary<string, AssetBundle> cache, bool unloadAllLoadedObjects)
    {
        foreach (AssetBundle bundle in cache.Values)
        {
            if (bundle != null)
            {
                bundle.Unload(unloadAllLoadedObjects);
            }
        }
        cache.Clear();
    }

    #endregion

    #region character assembly

    /// <summary>
    /// Puts one part's package on data._character: the package file (or, for a suit, each bundle
    /// in the package folder) goes to the character's updater for that part. Then calls
    /// data.MyHanderAssembleCharacterItemBack once, whether or not the part could be applied.
    /// The work starts a frame later, after the caller has started every part and the character
    /// has run its Start.
    /// </summary>
    public static IEnumerator StartAssembleCharacter(BodyTypeData data)
    {
        yield return null;
        // Eye makeup picks its texture by the loaded eye shape, so it goes after the eye shape
        // started in the same frame.
        if (FindUpdater(data._character, data._assetType) is EyeMakeupUpdater)
        {
            yield return null;
        }

        try
        {
            AssemblePackage(data);
        }
        catch (Exception e)
        {
            Debug.LogError("Assemble " + data._assetType + " failed : " + e);
        }

        if (data.MyHanderAssembleCharacterItemBack != null)
        {
            data.MyHanderAssembleCharacterItemBack(data);
        }
    }

    private static void AssemblePackage(BodyTypeData data)
    {
        if (data._character == null)
        {
            Debug.LogError("Assemble " + data._assetType + " : the character is missing");
            return;
        }
        Color skinColor = data.bOtherBody ? Singleton.GetInstance().mOtherSkinColor : Singleton.GetInstance().mMySkinColor;
        string path = GetBodyABSaveFolder(data._assetBundleSaveName) + data._assetBundleSaveName;

        // A suit package is a folder holding one bundle per part, each named "<part>_...".
        if (Directory.Exists(path))
        {
            foreach (string file in Directory.GetFiles(path))
            {
                string bundleName = Path.GetFileName(file);
                string partName = bundleName.Split('_')[0];
                if (Enum.IsDefined(typeof(AssetType), partName))
                {
                    UpdatePart(data._character, (AssetType)Enum.Parse(typeof(AssetType), partName), file, bundleName, data._color, skinColor);
                }
                else
                {
                    Debug.LogError("Suit bundle names no part : " + file);
                }
            }
            return;
        }
        UpdatePart(data._character, data._assetType, path, data._assetBundleName, data._color, skinColor);
    }

    private static void UpdatePart(Character character, AssetType part, string filePath, string abName, Color color, Color skinColor)
    {
        FeatureUpdater updater = FindUpdater(character, part);
        if (updater == null)
        {
            Debug.LogError("Assemble : no updater for " + part + " on " + character.name);
            return;
        }
        if (getAssetBundle(abName, filePath) == null)
        {
            Debug.LogError("Assemble : package " + filePath + " cannot be loaded");
            return;
        }

        List<Dictionary<string, AssetBundle>> bundles = new List<Dictionary<string, AssetBundle>> { sAssetBundles };
        if (updater is HeadUpdater)
        {
            ((HeadUpdater)updater).UpdateMesh(filePath, abName, bundles, skinColor);
        }
        else if (updater is EyeShapeUpdater)
        {
            ((EyeShapeUpdater)updater).UpdateMesh(filePath, abName, bundles, skinColor);
        }
        else if (updater is EyelashUpdater)
        {
            ((EyelashUpdater)updater).UpdateTexture(filePath, abName, bundles, color);
        }
        else if (updater is EyeMakeupUpdater)
        {
            ((EyeMakeupUpdater)updater).UpdateTexture(filePath, abName, bundles);
        }
        else if (updater is TextureUpdater)
        {
            ((TextureUpdater)updater).UpdateTexture(filePath, abName, bundles, color);
        }
        else if (updater is MeshUpdater)
        {
            ((MeshUpdater)updater).UpdateMesh(filePath, abName, bundles, color);
            if (updater is FemaleShoeUpdater)
            {
                ((FemaleShoeUpdater)updater).ChangeShoeType(abName);
            }
        }
        else
        {
            Debug.LogError("Assemble : " + updater.GetType().Name + " takes no package");
        }
    }

    private static FeatureUpdater FindUpdater(Character character, AssetType part)
    {
        if (character == null || character.featureUpdaters == null)
        {
            return null;
        }
        foreach (FeatureUpdater updater in character.featureUpdaters)
        {
            if (updater != null && updater.part == part)
            {
                return updater;
            }
        }
        return null;
    }

    #endregion
}
