/*
 * Builds the shared application-data path from the common app-data folder, a fixed folder name and
 * KeyMaster's application name, or returns empty.
 */
namespace Helium.Api.Utils.Helpers;

public class FileSystemHelper {
  #region Methods

  public static string GetAppDataFolder() {
    string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    if (string.IsNullOrEmpty(folder)) return string.Empty;
    return Path.Combine(folder, "Northwind Media", KeyMaster.Application.Name);
  }

  #endregion
}
