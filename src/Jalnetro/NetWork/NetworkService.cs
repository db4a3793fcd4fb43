namespace Jalnetro.NetWork
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Net.Http;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using LitJson;
    using UnityEngine;

    /// <summary>
    /// HTTP calls to the game's server. Each request runs as a Task on a worker thread; a coroutine
    /// on a hidden runner object polls it once a frame, so every callback comes on the game's main
    /// loop, never before the frame after the call.
    /// </summary>
    public static class NetworkService
    {
        /// <summary>
        /// A request (a whole download included) that takes longer than this fails with TIMEOUT.
        /// </summary>
        private const int TIMEOUT_SECONDS = 60;
        private const string ZIP_EXTENSION = ".zip";

        private static readonly HttpClient sClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static CancellationTokenSource sCancel = new CancellationTokenSource();
        private static Runner sRunner;

        /// <summary>
        /// Carries the polling coroutines; made again when a scene load has destroyed it (the
        /// requests it was polling then call back no more).
        /// </summary>
        private class Runner : MonoBehaviour
        {
        }

        private static Runner runner
        {
            get
            {
                if (sRunner == null)
                {
                    sRunner = new GameObject("NetworkService").AddComponent<Runner>();
                    UnityEngine.Object.DontDestroyOnLoad(sRunner.gameObject);
                }
                return sRunner;
            }
        }

        /// <summary>
        /// Posts the parameters as a form. onSuccess gets [REQUESTRS] = the answer parsed as
        /// JsonData; onFail gets [ERRORMESSAGE] for an error status, an answer that is not JSON, a
        /// timeout or a failed connection.
        /// </summary>
        public static void PostHttpRequest(string url, Dictionary<string, string> parameters,
            Action<Dictionary<string, object>> onSuccess, Action<Dictionary<string, string>> onFail)
        {
            CancellationToken cancel = sCancel.Token;
            Task<object> task = Task.Run(() => Post(url, parameters, cancel));
            runner.StartCoroutine(WaitForPost(task, cancel, onSuccess, onFail));
        }

        /// <summary>
        /// Downloads url to saveFolder + saveName (a ".zip" is then extracted into the folder of its
        /// name, and removed). onProgress gets increments that add up to 1 for a finished download;
        /// onResult gets [Help.RESULT] = Help.SUCCES, Help.TIMEOUT, Help.ConnectionTimedOut or the
        /// error message. A failed download leaves no file.
        /// </summary>
        public static void DownloadFileForOtherCharater(string url, KeyValuePair<string, string> entry,
            Action<Dictionary<string, object>> onResult, Action<float> onProgress, ProgessType type,
            string saveFolder, string saveName)
        {
            Help.DebugLog("Download " + entry.Key + " : " + url);
            CancellationToken cancel = sCancel.Token;
            float[] done = new float[1];
            Task<string> task = Task.Run(() => Download(url, saveFolder + saveName, done, cancel));
            runner.StartCoroutine(WaitForDownload(task, cancel, done, onResult, onProgress));
        }

        /// <summary>
        /// Stops every request under way; none of them calls back.
        /// </summary>
        public static void CancalRequest()
        {
            sCancel.Cancel();
            sCancel = new CancellationTokenSource();
        }

        private static IEnumerator WaitForPost(Task<object> task, CancellationToken cancel,
            Action<Dictionary<string, object>> onSuccess, Action<Dictionary<string, string>> onFail)
        {
            do
            {
                yield return null;
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }
            } while (!task.IsCompleted);

            JsonData answer = task.Result as JsonData;
            if (answer != null)
            {
                if (onSuccess != null)
                {
                    onSuccess(new Dictionary<string, object> { { JalneTroInterface.REQUESTRS, answer } });
                }
            }
            else if (onFail != null)
            {
                onFail(new Dictionary<string, string> { { JalneTroInterface.ERRORMESSAGE, (string)task.Result } });
            }
        }

        private static IEnumerator WaitForDownload(Task<string> task, CancellationToken cancel, float[] done,
            Action<Dictionary<string, object>> onResult, Action<float> onProgress)
        {
            float reported = 0f;
            bool finished;
            do
            {
                yield return null;
                if (cancel.IsCancellationRequested)
                {
                    yield break;
                }
                finished = task.IsCompleted;
                float progress = finished && task.Result == Help.SUCCES ? 1f : done[0];
                if (progress > reported && onProgress != null)
                {
                    onProgress(progress - reported);
                }
                reported = Mathf.Max(reported, progress);
            } while (!finished);

            if (onResult != null)
            {
                onResult(new Dictionary<string, object> { { Help.RESULT, task.Result } });
            }
        }

        // Worker thread: the answer as JsonData, or the error message.
        private static async Task<object> Post(string url, Dictionary<string, string> parameters, CancellationToken cancel)
        {
            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            {
                timeout.CancelAfter(TimeSpan.FromSeconds(TIMEOUT_SECONDS));
                try
                {
                    using (FormUrlEncodedContent form = new FormUrlEncodedContent(parameters ?? new Dictionary<string, string>()))
                    using (HttpResponseMessage response = await sClient.PostAsync(url, form, timeout.Token))
                    {
                        string text = await response.Content.ReadAsStringAsync(timeout.Token);
                        if (!response.IsSuccessStatusCode)
                        {
                            return (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                        return JsonMapper.ToObject(text);
                    }
                }
                catch (Exception e)
                {
                    return ErrorOf(e, cancel);
                }
            }
        }

        // Worker thread: Help.SUCCES or what went wrong. done[0] follows the share of bytes read.
        private static async Task<string> Download(string url, string path, float[] done, CancellationToken cancel)
        {
            string partPath = path + ".part";
            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            {
                timeout.CancelAfter(TimeSpan.FromSeconds(TIMEOUT_SECONDS));
                try
                {
                    string folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    using (HttpResponseMessage response = await sClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, timeout.Token))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            return (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                        long length = response.Content.Headers.ContentLength ?? 0;
                        using (Stream input = await response.Content.ReadAsStreamAsync(timeout.Token))
                        using (FileStream output = File.Create(partPath))
                        {
                            byte[] buffer = new byte[81920];
                            long read = 0;
                            int count;
                            while ((count = await input.ReadAsync(buffer, 0, buffer.Length, timeout.Token)) > 0)
                            {
                                await output.WriteAsync(buffer, 0, count, timeout.Token);
                                read += count;
                                if (length > 0)
                                {
                                    done[0] = Math.Min(1f, (float)read / length);
                                }
                            }
                        }
                    }
                    File.Move(partPath, path, true);

                    if (path.EndsWith(ZIP_EXTENSION))
                    {
                        string unzipFolder = path.Substring(0, path.Length - ZIP_EXTENSION.Length);
                        try
                        {
                            ZipFile.ExtractToDirectory(path, unzipFolder, true);
                        }
                        catch
                        {
                            if (Directory.Exists(unzipFolder))
                            {
                                Directory.Delete(unzipFolder, true);
                            }
                            throw;
                        }
                        finally
                        {
                            File.Delete(path);
                        }
                    }
                    return Help.SUCCES;
                }
                catch (Exception e)
                {
                    return ErrorOf(e, cancel);
                }
                finally
                {
                    if (File.Exists(partPath))
                    {
                        File.Delete(partPath);
                    }
                }
            }
        }

        private static string ErrorOf(Exception e, CancellationToken cancel)
        {
            if (e is OperationCanceledException && !cancel.IsCancellationRequested)
            {
                return Help.TIMEOUT;
            }
            SocketException socket = e.InnerException as SocketException;
            if (socket != null && socket.SocketErrorCode == SocketError.TimedOut)
            {
                return Help.ConnectionTimedOut;
            }
            return e.Message;
        }
    }
}
