/*
 * Detects an earlier installation through the machine uninstall registry entries, trying the
 * native path before WOW6432Node. It then checks the file version of the installed executable. The
 * helpers also create and test an empty marker file recording an upgrade, and build the old
 * application-data path under the roaming folder.
 */
using System;
using System.IO;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Microsoft.Win32;

namespace Helium.App.Helpers;

public static class Helium17ImportHelper
{
    private const string HELIUM17_KEY = "{f7cf3d80-4881-423e-be5e-72fd5cecd9f7}";
    /// <summary>
    /// Returns true only when InstallLocation is set, Helium.App.Exe exists there and its file
    /// major version is 16. Any exception gives false, and the key is closed on every path.
    /// </summary>
    private static bool CheckIfKeyExistsAndFileVersion(RegistryKey key)
    {
        try
        {
            var installLocation = key.GetValue("InstallLocation");
            key.Close();
            if (installLocation != null)
            {
                var exePath = Path.Combine((string)installLocation, "Helium.App.Exe");
                if (File.Exists(exePath))
                {
                    var vi = System.Diagnostics.FileVersionInfo.GetVersionInfo(exePath);
                    ServiceLocator.Instance.Log.Warning("File version: " + vi.FileMajorPart);
                    key.Close();
                    return vi.FileMajorPart == 16;
                }
                key.Close();
                return false;
            }
            key.Close();
            return false;
        }
        catch (Exception)
        {
            key.Close();
            return false;
        }
    }

    /// <summary>
    /// Any registry error, such as denied access, makes the check return false rather than throw.
    /// </summary>
    private static bool CheckInstalled(string regKey)
    {
        try
        {
            var keyLocation = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + regKey;
            var key = Registry.LocalMachine.OpenSubKey(keyLocation);

            if (key != null)
            {
                return CheckIfKeyExistsAndFileVersion(key);
            }

            keyLocation = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + regKey;
            key = Registry.LocalMachine.OpenSubKey(keyLocation);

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

    public static bool Helium17Exists
    {
        get
        {
            return CheckInstalled(HELIUM17_KEY);
        }
    }

    /// <summary>
    /// True only when the marker file exists; its content is never read.
    /// </summary>
    public static bool VersionHasBeenUpgradedFrom17
    {
        get
        {
            return File.Exists(TalrofenHelpers.UpgradeFrom17File);
        }
    }

    /// <summary>
    /// Creates or empties the marker file that VersionHasBeenUpgradedFrom17 tests.
    /// </summary>
    public static void WriteVersion16UpgradeFile()
    {
        File.WriteAllText(TalrofenHelpers.UpgradeFrom17File, string.Empty);
    }

    public static string Helium17AppDataPath
    {
        get
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lornevik Software", "Helium 17");
        }
    }

}
