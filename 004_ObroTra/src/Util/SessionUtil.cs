using ObroTra.View;
using ObroTra.ViewModel;

namespace ObroTra.Util
{
    /// <summary>
    /// Ends the release session on the station's side.
    /// </summary>
    public static class SessionUtil
    {
        /// <summary>
        /// Clears the session ID and marks the session closed, so the session monitor stops, then
        /// drops every view model and download kept for the session.
        /// </summary>
        public static void CleanAll()
        {
            PPSViewBase.JobReleaseSessionID = null;
            PPSViewBase.SessionStateIsClosed = true;
            ViewModelSession.ClearAll();
        }
    }
}
