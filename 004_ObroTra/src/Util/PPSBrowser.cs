using System.Diagnostics;

namespace ObroTra.Util
{
    /// <summary>
    /// Opens a web page in the system's browser.
    /// </summary>
    public class PPSBrowser
    {
        public void Navigate(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
