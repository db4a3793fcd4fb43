using System;

namespace Utils.AssetManagement
{
    /// <summary>
    /// One asset of the manifest: its ID (e.g. "assets/female/hair/hair_bob"), its version, the path
    /// of its file relative to the asset folder (the ID's folder and "&lt;name&gt;_&lt;timestamp&gt;", see
    /// TimeStamp) and its extra info, the JSON of an AssetExtraData.
    /// </summary>
    [Serializable]
    public class AssetMetaData
    {
        public string ID;
        public int version;
        public string file;
        public string extraInfo;
    }

    /// <summary>
    /// The asset manifest, as the server sends it and as it is kept on the device. The local one
    /// lists only the assets that have been downloaded; its extraInfo is the JSON of an
    /// AssetManifestExtraData.
    /// </summary>
    [Serializable]
    public class AssetManifest
    {
        public int version;
        public string extraInfo;
        public AssetMetaData[] assets = new AssetMetaData[0];

        public AssetMetaData Find(string assetID)
        {
            foreach (AssetMetaData metaData in assets)
            {
                if (metaData.ID == assetID)
                {
                    return metaData;
                }
            }
            return null;
        }
    }
}
