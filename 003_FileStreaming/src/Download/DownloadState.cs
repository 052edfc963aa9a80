/*
 * States of a downloaded file; the worker sets COMPLETE only from INPROGRESS.
 */
namespace FileStreaming.Download
{
    public enum DownloadState
    {
        UNDEFINED = 0,
        QUEUED = 1,
        INPROGRESS = 2,
        COMPLETE = 3,
        STORED = 4,
        ERRORED = 5,
        DELETED = 6,
        CANCELLED = 7
    }
}
