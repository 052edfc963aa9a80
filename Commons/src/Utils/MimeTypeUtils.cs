using System;

namespace Commons.Utils
{
    public static class MimeTypeUtils
    {
        /// <summary>
        /// True for any "image/..." MIME type.
        /// </summary>
        public static bool IsImage(string mime)
        {
            return mime != null && mime.Trim().StartsWith("image/", StringComparison.OrdinalIgnoreCase);
        }
    }
}
