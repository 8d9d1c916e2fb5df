/*
 * Gives the app data folder and the path of the encoder settings JSON file inside it.
 */
using System.IO;

namespace Helium.App.Models.Helpers;

public static class TalrofenHelpers
{
	public static string AppRootFolder => Helium.SharedResources.CommonFolderHelpers.GetAppDataFolder();

	public static string EncoderSettingsFile => Path.Combine(AppRootFolder, "encoders.json");
}
