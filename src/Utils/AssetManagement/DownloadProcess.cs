namespace Utils.AssetManagement
{
    /// <summary>
    /// Follows a group of download tasks. errorCode is 0 while any is under way, 1 when all have
    /// downloaded (or after Complete), 2 when one has failed after its retries. An empty process
    /// has nothing to do and is done.
    /// </summary>
    public class DownloadProcess
    {
        private readonly DownloadTask[] mTasks;
        private bool mCompleted;

        public DownloadProcess() : this(new DownloadTask[0])
        {
        }

        internal DownloadProcess(DownloadTask[] tasks)
        {
            mTasks = tasks;
        }

        public int errorCode
        {
            get
            {
                if (mCompleted)
                {
                    return 1;
                }

                int code = 1;
                foreach (DownloadTask task in mTasks)
                {
                    if (task.status == DownloadTask.Status.Failed)
                    {
                        return 2;
                    }
                    if (task.status != DownloadTask.Status.Succeeded)
                    {
                        code = 0;
                    }
                }
                return code;
            }
        }

        /// <summary>
        /// The share of the tasks that have downloaded, from 0 to 1.
        /// </summary>
        public float progress
        {
            get
            {
                if (mCompleted || mTasks.Length == 0)
                {
                    return 1;
                }

                int done = 0;
                foreach (DownloadTask task in mTasks)
                {
                    if (task.status == DownloadTask.Status.Succeeded)
                    {
                        done++;
                    }
                }
                return (float)done / mTasks.Length;
            }
        }

        public void Complete()
        {
            mCompleted = true;
        }
    }
}
