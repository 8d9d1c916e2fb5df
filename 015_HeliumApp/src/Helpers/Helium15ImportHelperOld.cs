/*
 * Detects an installed version 15 of the application through its Windows uninstall registry entry,
 * and reads that entry's install folder. Detection needs both an InstallLocation value and an
 * executable in that folder whose major file version is 15. An empty marker file, whose path comes
 * from TalrofenHelpers, records that an upgrade from version 15 has happened. A fixed folder under
 * the roaming application data directory gives the old version's data location.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace Helium.App.Helpers
{
    public static class Helium15ImportHelperOld
    {
        private const string Helium15Key = "{bcfe98a2-f341-44e1-ac10-a09d4d282e12}";

        /// <summary>
        /// Takes ownership of key and closes it on every path, including when reading the value or
        /// the file version throws; any exception yields false.
        /// </summary>
        private static bool CheckIfKeyExistsAndFileVersion(RegistryKey key)
        {
            try
            {
                var dir = key.GetValue("InstallLocation");
                key.Close();

                if (dir != null)
                {
                    var exe = Path.Combine((string)dir, "Helium.App.Exe");

                    if(File.Exists(exe))
                    {
                        var fileVersion = FileVersionInfo.GetVersionInfo(exe);
                        ServiceLocator.Instance.Log.Warning("File version: " + fileVersion.FileMajorPart);
                        key.Close();

                        return fileVersion.FileMajorPart == 15;
                    }
                    else
                    {
                        key.Close();
                        return false;
                    }
                }

                key.Close();
                return false;
            }
            catch(Exception ex)
            {
                key.Close();
                return false;
            }
        }

        /// <summary>
        /// Tries the native Uninstall path first, then the Wow6432Node path that holds 32-bit
        /// entries on 64-bit Windows; a key missing from both, or any exception, gives false.
        /// </summary>
        private static bool CheckInstalled(string regKey)
        {
            try
            {
                string displayName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + regKey; 

                RegistryKey key;
                key = Registry.LocalMachine.OpenSubKey(displayName);
                if (key != null)
                {
                    return CheckIfKeyExistsAndFileVersion(key); 
                }

                displayName = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + regKey;
                key = Registry.LocalMachine.OpenSubKey(displayName);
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

        public static bool Helium15Exists
        {
            get => CheckInstalled(Helium15Key);
        }       

        /// <summary>
        /// Uses the same two registry locations as CheckInstalled, but has no version check and no
        /// try/catch, so registry errors reach the caller. Returns string.Empty when neither key
        /// exists, and null when the key has no string InstallLocation.
        /// </summary>
        private static string PathToApp(string regKey)
        {
            string displayName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + regKey;
            
            RegistryKey key;
            key = Registry.LocalMachine.OpenSubKey(displayName);
            if (key != null)
            {
                string val = key.GetValue("InstallLocation") as string;
                key.Close();
                return val;
            }

            displayName = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + regKey;
            key = Registry.LocalMachine.OpenSubKey(displayName);
            if (key != null)
            {
                string val = key.GetValue("InstallLocation") as string;
                key.Close();
                return val;
            }

            return string.Empty;
        }

        public static bool VersionHasBeenUpgradedFrom15
        {
            get => File.Exists(TalrofenHelpers.UpgradeFrom15File);
        }

        public static void WriteVersion15UpgradeFile()
        {
            // Creates the marker file, or empties it if it already exists.
            File.WriteAllText(TalrofenHelpers.UpgradeFrom15File, string.Empty);
        }

        public static string Helium15AppDataPath
        {
            get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Lornevik Software\Helium 15");
        }

        public static string Helium15Path
        {
            get => PathToApp(Helium15Key);
        }
    }
}
