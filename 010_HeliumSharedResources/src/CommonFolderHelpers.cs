/*
 * Builds the application's folder paths by combining system special folders with a fixed vendor
 * folder and the versioned application name from HeliumSharedConstants. The methods only compose
 * path strings and never create directories.
 */
using System;
using System.IO;

namespace Helium.SharedResources;

public class CommonFolderHelpers {

    public static string GetAppDataFolder() {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Example Vendor", HeliumSharedConstants.Application.NameWithVersion);
    }

    public static string GetCommonAppDataFolder() {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor", HeliumSharedConstants.Application.NameWithVersion);
    }

    /// <summary>
    /// Unlike GetCommonAppDataFolder, this stops at the vendor folder, with no version suffix.
    /// </summary>
    public static string GetCommonAppDataFolderLornevik() {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor");
    }
    
    /// <summary>
    /// The cache sits under the machine-wide folder, not the per-user one.
    /// </summary>
    public static string GetCacheFolder() {
        return Path.Combine(GetCommonAppDataFolder(), "cache");
    }

    public static string GetTempFolder() {
        return Path.Combine(Path.GetTempPath(), HeliumSharedConstants.Application.NameWithVersion);
    }
}
