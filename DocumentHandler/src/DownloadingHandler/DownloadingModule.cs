/*
 * Fetches the bytes at a Uri, either blocking until the whole body is in, or on a thread-pool task
 * that reports progress and completion through events. Each background load registers its
 * CancellationTokenSource in the static Loads map under a lock. The task itself removes and
 * disposes that source when it ends, whatever the outcome. CancelAsyncLoad and CleanUp only signal
 * those sources, and the task then finishes with the cancellation as its error. Raise carries
 * every event back to the context captured when the load was started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DocumentHandler.DocumentHandler;

namespace DocumentHandler.DownloadingHandler
{
    /// <summary>
    /// Loads through one shared HttpClient. The loads running are shared by all instances, so any
    /// instance can cancel one by its Uri and CleanUp ends them all.
    /// </summary>
    internal class DownloadingModule : IDownloadingModule
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly Dictionary<CancellationTokenSource, Uri> Loads = new Dictionary<CancellationTokenSource, Uri>();

        public event DownloadProgressChangedHandler DownloadProgressChanged;
        public event DownloadDataCompletedHandler DownloadDataCompleted;

        public byte[] Download(Uri uri)
        {
            // Blocks the caller until the whole body is read; a non-success status surfaces as an
            // HttpRequestException thrown here.
            return Client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The events are raised on the caller's synchronization context when it has one (the
        /// dispatcher of a screen), else on the loading thread. Progress is told only when the
        /// size is known; a cancelled load completes with an OperationCanceledException.
        /// </summary>
        public void DownloadAsync(Uri uri)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            CancellationTokenSource cancel = new CancellationTokenSource();
            lock (Loads)
            {
                Loads.Add(cancel, uri);
            }
            Task.Run(async () =>
            {
                byte[] data = null;
                Exception error = null;
                try
                {
                    using (HttpResponseMessage response = await Client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        response.EnsureSuccessStatusCode();
                        long? length = response.Content.Headers.ContentLength;
                        MemoryStream received = new MemoryStream();
                        using (Stream body = await response.Content.ReadAsStreamAsync(cancel.Token))
                        {
                            byte[] buffer = new byte[81920];
                            int read;
                            while ((read = await body.ReadAsync(buffer, cancel.Token)) > 0)
                            {
                                received.Write(buffer, 0, read);
                                // This is a lifted comparison: with no Content-Length it is false,
                                // and a length of 0 is skipped too, so the division never sees
                                // zero. With 200000 bytes declared and 81920 read, percent is
                                // 8192000 / 200000 = 40.
                                if (length > 0)
                                {
                                    int percent = (int)(received.Length * 100 / length.Value);
                                    Raise(context, () => DownloadProgressChanged?.Invoke(percent));
                                }
                            }
                        }
                        data = received.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Removal and Dispose take the same lock as the cancelling methods, so those
                // methods never call Cancel on a disposed source.
                lock (Loads)
                {
                    Loads.Remove(cancel);
                    cancel.Dispose();
                }
                Raise(context, () => DownloadDataCompleted?.Invoke(data, error));
            });
        }

        public void CancelAsyncLoad(Uri uri)
        {
            lock (Loads)
            {
                // Uri's == compares values, so every running load of an equal Uri is cancelled,
                // not just one.
                foreach (CancellationTokenSource load in Loads.Where(load => load.Value == uri).Select(load => load.Key))
                {
                    load.Cancel();
                }
            }
        }

        public void CleanUp()
        {
            lock (Loads)
            {
                // Entries stay in Loads here; each task removes its own and still raises
                // DownloadDataCompleted.
                foreach (CancellationTokenSource load in Loads.Keys)
                {
                    load.Cancel();
                }
            }
        }

        private static void Raise(SynchronizationContext context, Action raise)
        {
            if (context != null)
            {
                context.Post(state => raise(), null);
            }
            else
            {
                raise();
            }
        }
    }
}
