/*
 * Holds one download's shared state. The worker sizes its read buffer, records the content length,
 * and reports results through UpdateState, while its repository writes the bytes to storage.
 */
using System;
using System.IO;
using FileStreaming.Repository;
using Model.JobRelease;

namespace FileStreaming.Download
{
    public interface IDownloadedFile
    {
        event DownloadFileProgressChangeHandler DownloadProgressChanged;
        event DownloadFileStatusChangeHandler DownloadFileStatusChanged;

        string Id { get; }

        IDownloadRepository Repository { get; }

        Uri Uri { get; }

        DownloadState State { get; }

        void UpdateState(DownloadState newState);

        int ProgressPct { get; }

        void UpdateProgress();

        FileModel FileModel { get; }

        Stream FileStream { get; }

        void UpdateFileStream(Stream fileStream);

        /// <summary>
        /// Set from the HTTP response, and -1 when the server sends no length; the end of the
        /// stream then counts as completion.
        /// </summary>
        long ContentLength { get; set; }

        long TotalBytesProcessed { get; set; }
        long BytesInBuffer { get; set; }

        byte[] BufferRead { get; set; }

        int BufferSize { get; set; } 

        /// <summary>
        /// Set by the worker before it moves the state to ERRORED.
        /// </summary>
        Exception DownloadException { get; set; }
    }
}
