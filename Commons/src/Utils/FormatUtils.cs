using System;
using System.Globalization;

namespace Commons.Utils
{
    public static class FormatUtils
    {
        private static readonly string[] _units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A file size for display, e.g. 1536 gives "1.5 KB".
        /// </summary>
        public static string FormatByteSize(double bytes)
        {
            int unit = 0;
            while (Math.Abs(bytes) >= 1024 && unit < _units.Length - 1)
            {
                bytes /= 1024;
                unit++;
            }
            return string.Format(CultureInfo.CurrentCulture, unit == 0 ? "{0:0} {1}" : "{0:0.#} {1}", bytes, _units[unit]);
        }
    }
}
