namespace Utils.AssetManagement
{
    /// <summary>
    /// The result of loading a local asset: its metadata and the loaded object. Loading is
    /// synchronous, so the task is complete when it is handed out.
    /// </summary>
    public class LoadTask
    {
        public AssetMetaData assetMetaData { get; private set; }
        public UnityEngine.Object instance { get; private set; }

        public bool success
        {
            get { return instance != null; }
        }

        public LoadTask(AssetMetaData assetMetaData, UnityEngine.Object instance)
        {
            this.assetMetaData = assetMetaData;
            this.instance = instance;
        }
    }
}
