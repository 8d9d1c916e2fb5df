/*
 * Wraps the Win32 GetShortPathName call to turn a long path into its short form, and falls back to
 * the long path when the conversion fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZalreLia.Helpers
{
    public static class IMFileHelpers
    {
        public const int MAX_PATH = 260;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetShortPathName(
               [MarshalAs(UnmanagedType.LPTStr)] string path,
               [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath,
               int shortPathLength);

        public static String GetShortPathName(String longPath)
        {
            var shortPath = new StringBuilder(longPath.Length + 1);

            int length = GetShortPathName(longPath, shortPath, shortPath.Capacity);
            // A return above the buffer capacity is the required size, so the call is retried once
            // with a buffer of that size.
            if (length > shortPath.Capacity)
            {
                shortPath = new StringBuilder(length);
                length = GetShortPathName(longPath, shortPath, shortPath.Capacity);
            }

            // Zero means the call failed, so callers get the unchanged path.
            if (length == 0 || length >= shortPath.Capacity)
            {
                return longPath;
            }

            return shortPath.ToString();
        }
    }
}
