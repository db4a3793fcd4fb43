namespace Utils.AssetManagement
{
    /// <summary>
    /// The download of one asset that is missing or outdated on the device. AssetDownloader runs
    /// it; a failed attempt is retried up to maxRetryCount times before onDownloadComplete reports
    /// the failure. A failed task can be handed to the downloader again.
    /// </summary>
    public class DownloadTask
    {
        private const int DEFAULT_RETRY_COUNT = 3;

        public delegate void CompleteHandler(DownloadTask sender, bool success);

        internal enum Status
        {
            Idle,
            Queued,
            Downloading,
            Succeeded,
            Failed
        }

        public AssetMetaData assetMetaData { get; private set; }
        public int maxRetryCount = DEFAULT_RETRY_COUNT;
        public event CompleteHandler onDownloadComplete;

        internal Status status = Status.Idle;
        internal int priority;
        internal int retryCount;

        internal DownloadTask(AssetMetaData assetMetaData)
        {
            this.assetMetaData = assetMetaData;
        }

        internal void Finish(bool success)
        {
            status = success ? Status.Succeeded : Status.Failed;
            if (onDownloadComplete != null)
            {
                onDownloadComplete(this, success);
            }
        }
    }
}
