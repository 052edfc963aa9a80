using System.Windows;

namespace ObroTra.Util
{
    /// <summary>
    /// Reads the program's display texts (Resources/Strings.xaml, merged by App.xaml).
    /// </summary>
    public static class ResourceUtil
    {
        /// <summary>
        /// Returns the text stored under the key, or null when there is none.
        /// </summary>
        public static string FindResource(string key)
        {
            return Application.Current.TryFindResource(key) as string;
        }
    }
}
