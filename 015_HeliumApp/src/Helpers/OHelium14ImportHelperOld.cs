/*
 * Detects an earlier installation through its Windows uninstall registry entry, reads its install
 * folder and executable version, and tracks with an empty marker file whether an upgrade from it
 * has been recorded. Registry lookups try the native Uninstall key first and fall back to the
 * Wow6432Node view. CheckInstalled opens the key and hands it to CheckIfKeyExistsAndFileVersion,
 * which reads and closes it. WriteVersion14UpgradeFile creates the marker that
 * VersionHasBeenUpgradedFrom14 tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;

namespace Helium.App.Helpers
{
    public static class OHelium14ImportHelperOld
    {
        private const string Helium14Key = "{36dcde7d-fe42-4886-97f5-c093ab2ad6e3}";

        /// <summary>
        /// Reads InstallLocation, looks for the executable inside it, logs its major file version
        /// and returns true only when that major part is 13; a missing value, missing file or any
        /// exception gives false.
        /// </summary>
        private static bool CheckIfKeyExistsAndFileVersion(Microsoft.Win32.RegistryKey key)
        {
            try
            {
                var val = key.GetValue("InstallLocation");
                key.Close();
                if (val != null)
                {
                    var file = Path.Combine((string)val, "Helium.App.Exe");
                    if (File.Exists(file))
                    {
                        var versionInfo = FileVersionInfo.GetVersionInfo(file);
                        ServiceLocator.Instance.Log.Warning("File version: " + versionInfo.FileMajorPart);
                        key.Close();

                        return versionInfo.FileMajorPart == 13;
                    }

                    key.Close();
                    return false;
                }

                key.Close();
                return false;
            }
            catch (Exception e)
            {
                key.Close();
                return false;
            }
        }


        /// <summary>
        /// Any exception, for example from denied registry access, is swallowed and reported as not
        /// installed.
        /// </summary>
        private static bool CheckInstalled(string regKey)
        {
            try
            {
                string registry_key = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + regKey;
                Microsoft.Win32.RegistryKey key;


                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registry_key);
                if (key != null)
                {
                    return CheckIfKeyExistsAndFileVersion(key);
                }

                // Wow6432Node is the 32-bit registry view on 64-bit Windows, so a 32-bit
                // installer's entry is found here.
                registry_key = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + regKey;

                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registry_key);
                if (key != null)
                {
                    return CheckIfKeyExistsAndFileVersion(key);
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool Helium14Exists => CheckInstalled(Helium14Key);

        /// <summary>
        /// Returns the InstallLocation value, null if that value is absent or not a string, or an
        /// empty string when neither registry view has the key; unlike CheckInstalled, registry
        /// exceptions reach the caller.
        /// </summary>
        private static string PathToApp(string regKey)
        {
            string registry_key = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + regKey;
            Microsoft.Win32.RegistryKey key;

            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registry_key);
            if (key != null)
            {
                var displayName = key.GetValue("InstallLocation") as string;
                key.Close();
                return displayName;
            }

            registry_key = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + regKey;

            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registry_key);
            if (key != null)
            {
                var displayName = key.GetValue("InstallLocation") as string;
                key.Close();

                return displayName;
            }

            return string.Empty;
        }


        public static bool VersionHasBeenUpgradedFrom14 =>
            File.Exists(TalrofenHelpers.UpgradeFrom14File);

        /// <summary>
        /// The file is empty; only its existence is tested by VersionHasBeenUpgradedFrom14.
        /// </summary>
        public static void WriteVersion14UpgradeFile()
        {
            File.WriteAllText(TalrofenHelpers.UpgradeFrom14File, string.Empty);
        }

        /// <summary>
        /// Resolves under the roaming ApplicationData folder of the current user.
        /// </summary>
        public static string Helium14AppDataPath => Path.Combine(
            Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData),
            "Contoso Labs", "Helium 14");

        public static string Helium13Path => PathToApp(Helium14Key);
    }
}
