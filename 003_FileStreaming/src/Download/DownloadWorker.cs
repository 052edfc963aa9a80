using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using FileStreaming.Repository;
using Commons.Utils;

namespace FileStreaming.Download
{
    /// <summary>
    /// Raised with the file whose state changed; the same signature serves progress notifications.
    /// </summary>
    public delegate void DownloadFileStatusChangeHandler(IDownloadedFile dFile);
    public delegate void DownloadFileProgressChangeHandler(IDownloadedFile dFile);

    /// <summary>
    /// Downloads one file on its own thread, chaining asynchronous reads until the response stream
    /// is exhausted or an error occurs.
    /// </summary>
    public class DownloadWorker
    {
        public IDownloadedFile DownloadedFile { get; private set; }

        public WebRequest HttpRequest { get; private set; }
        public WebResponse HttpResponse { get; private set; }

        private Thread currentWorkerThread;

        public ManualResetEvent allDone = new ManualResetEvent(false);
        
        public DateTime StartTime { get; private set; }
        public DateTime StopTime { get; private set; }

        /// <summary>
        /// The buffer is allocated once here and reused for every read, so its length always equals
        /// BufferSize.
        /// </summary>
        public DownloadWorker(IDownloadedFile file, int bufferSize)
        {
            this.DownloadedFile = file;
            this.DownloadedFile.BufferSize = bufferSize;
            this.DownloadedFile.BufferRead = new byte[bufferSize];
        }
        public void Start()
        {
            // The thread runs Download, which blocks on allDone until a callback signals the end
            // of the transfer.
            currentWorkerThread = ThreadManager.CreateThread("DownloadWorker", Download);
            currentWorkerThread.Start();
        }
        public void Download()
        {
            // With no file or no Uri, nothing is requested and the method returns without changing
            // state.
            if (DownloadedFile != null && DownloadedFile.Uri != null)
            {
                try
                {
                    StartTime = DateTime.Now;
                    // Reset before issuing the request so a signal left from an earlier run does
                    // not release the wait immediately.
                    allDone.Reset();

                    HttpRequest = System.Net.WebRequest.Create(DownloadedFile.Uri);
                    HttpRequest.BeginGetResponse(new System.AsyncCallback(ResponseCallback), DownloadedFile);
                    // Without a Set in every terminal path of the callbacks this wait never
                    // returns and the thread stays blocked.
                    allDone.WaitOne(); // End in ResponseCallback or ReadCallBack

                    StopTime = DateTime.Now;
                }
                catch (Exception ex)
                {
                    Logger.Write(ex);
                    if (DownloadedFile != null)
                    {
                        DownloadedFile.DownloadException = ex;
                        DownloadedFile.UpdateState(DownloadState.ERRORED);
                    }
                }
            }
        }
        private void ResponseCallback(IAsyncResult asyncResult)
        {
            Stream writeStream = null;
            try
            {
                // Each callback carries the file as its state object; a mismatch means the result
                // belongs to another transfer.
                if (DownloadedFile != (IDownloadedFile)asyncResult.AsyncState)
                {
                    throw new ArgumentException("IAsyncResult inconsistency with current worker.");
                }

                HttpResponse = HttpRequest.EndGetResponse(asyncResult);
                // ContentLength is -1 when the server sends no length; the completion check then
                // takes the end of the stream as the end of the file.
                DownloadedFile.ContentLength = HttpResponse.ContentLength;

                // The write stream must be open before the first read completes, since each chunk
                // goes straight to the repository.
                writeStream = DownloadedFile.Repository.OpenWrite(DownloadedFile);

                var responseStream = HttpResponse.GetResponseStream();

                if (responseStream != null)
                {
                    // Begin the read of data from the HTTP response stream
                    responseStream.BeginRead(DownloadedFile.BufferRead, 0, DownloadedFile.BufferSize, ReadCallBack, DownloadedFile);
                }
                else
                {
                    // No read is started and allDone is not set on this path.
                    Logger.Write(EventLogEntryType.Warning, "Response stream was null.");
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                // The response, and the write stream when it was opened, are released before the
                // state changes; closing the response also closes its stream.
                try
                {
                    if (HttpResponse != null)
                    {
                        HttpResponse.Close();
                    }
                    if (writeStream != null)
                    {
                        DownloadedFile.Repository.CloseStream(DownloadedFile);
                    }
                }
                catch (Exception closeEx)
                {
                    Logger.Write(closeEx);
                }
                if (DownloadedFile != null)
                {
                    DownloadedFile.DownloadException = ex;
                    DownloadedFile.UpdateState(DownloadState.ERRORED);
                }

                // Releases the waiting worker thread after an error.
                allDone.Set();
            }
        }
        private void ReadCallBack(IAsyncResult asyncResult)
        {
            try
            {
                if (DownloadedFile != (IDownloadedFile)asyncResult.AsyncState)
                {
                    throw new ArgumentException("IAsyncResult inconsistency with current worker.");
                }

                // The stream is fetched again from the stored response instead of being passed
                // through the async state.
                var responseStream = HttpResponse.GetResponseStream();
                var repo = DownloadedFile.Repository;

                if (responseStream != null)
                {
                    int bytesRead = responseStream.EndRead(asyncResult);
                    if (bytesRead > 0)
                    {
                        // Only bytesRead bytes of the shared buffer are valid; the rest may hold
                        // data from a previous chunk.
                        repo.WriteBufferToStream(DownloadedFile, bytesRead);

                        // Continue reading more data from network. A read that completes at once
                        // calls back on this stack, so it is handled on the thread pool instead and
                        // the stack does not grow with each chunk.
                        responseStream.BeginRead(DownloadedFile.BufferRead, 0, DownloadedFile.BufferSize, result =>
                        {
                            if (result.CompletedSynchronously)
                                ThreadPool.QueueUserWorkItem(_ => ReadCallBack(result));
                            else
                                ReadCallBack(result);
                        }, DownloadedFile);
                    }
                    else
                    {
                        //// Assumes that no more bytes means that we are done downloading
                        responseStream.Close();
                        repo.CloseStream(DownloadedFile);

                        // Without a content length (-1) the end of the stream is the end of the file.
                        if ((DownloadedFile.TotalBytesProcessed == DownloadedFile.ContentLength || DownloadedFile.ContentLength < 0) && DownloadedFile.State == DownloadState.INPROGRESS)
                        {
                            DownloadedFile.UpdateState(DownloadState.COMPLETE);
                        }
                        else
                        {
                            Logger.Write(EventLogEntryType.Warning, "Download progress unknown.");
                            // A stream that ended short of its content length is a failed download.
                            if (DownloadedFile.State == DownloadState.INPROGRESS)
                            {
                                DownloadedFile.DownloadException = new IOException("Download ended after " + DownloadedFile.TotalBytesProcessed + " of " + DownloadedFile.ContentLength + " bytes.");
                                DownloadedFile.UpdateState(DownloadState.ERRORED);
                            }
                        }

                        allDone.Set(); // Cleanup is complete, end thread
                    }
                }
                else
                {
                    // allDone is not set on this path.
                    Logger.Write(EventLogEntryType.Error, "Response stream was null");
                }
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                // The response, with its stream, and the repository stream opened for this download
                // are released before the state changes.
                try
                {
                    HttpResponse.Close();
                    DownloadedFile.Repository.CloseStream(DownloadedFile);
                }
                catch (Exception closeEx)
                {
                    Logger.Write(closeEx);
                }
                if (DownloadedFile != null)
                {
                    DownloadedFile.DownloadException = ex;
                    DownloadedFile.UpdateState(DownloadState.ERRORED);
                }

                allDone.Set();
            }
        }
    }
}
