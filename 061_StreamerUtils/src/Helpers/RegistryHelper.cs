/*
 * Thin wrappers over Microsoft.Win32.Registry for checking that a key exists and reading typed
 * values, plus a symmetric byte transform. The read methods take a full key path that includes the
 * hive name. GetExists instead takes a RegistryRootKey and a subkey path.
 */
using System;
using Microsoft.Win32;
using Streamer.Utils.Types;

namespace Streamer.Utils.Helpers
{
    public class RegistryHelper
    {
        public static bool GetExists(RegistryRootKey rootKey, string subKey)
        {
            RegistryKey openSubKey = null;
            // Only HKEY_CURRENT_USER is handled; any other root leaves openSubKey null, so the
            // result is false.
            switch (rootKey)
            {
                case RegistryRootKey.HKEY_CURRENT_USER: openSubKey = Registry.CurrentUser.OpenSubKey(subKey); break;
                default: break;
            }

            return (openSubKey != null);
        }

        public static string GetStringValue(string keyName, string valueName)
        {
            // Registry.GetValue returns the "" default when the value is missing but null when the
            // key itself is missing. The cast throws if the stored value is not a string.
            string retval = (string)Registry.GetValue(keyName, valueName, "");
            return retval;
        }

        public static int GetIntValue(string keyName, string valueName, int defaultValue = 0)
        {
            object value = Registry.GetValue(keyName, valueName, defaultValue);
            // A value of another registry type, or null from a missing key, falls back to
            // defaultValue.
            int retval = value is int ? (int)value : defaultValue;
            return retval;
        }

        public static byte[] GetByteArray(string keyName, string valueName)
        {
            byte[] retval = (byte[])Registry.GetValue(keyName, valueName, new byte[0]);
            return retval;
        }

        public static byte[] EncryptDecryptPassword(byte[] val)
        {
            string key = "ENCRYPTION_KEY_PLACEHOLDER";
            // XOR with a repeating key is its own inverse, so one method serves both directions.
            // The caller's array is changed in place and that same array is returned.
            for (int i = 0; i < val.Length; i++)
            {
                val[i] = Convert.ToByte(val[i] ^ key[i % key.Length]);
            }

            return val;
        }
    }
}
