namespace Helium.App.Helpers;

/// <summary>
/// The result of an update check: whether a newer version is out, its version for display and where to download it.
/// Handed on in VersionCheckedEvent; the start-up's UpdateCheckListener shows it on the main window's flag button.
/// </summary>
public class UpdateInformation
{
    public bool HasUpdate { get; set; }

    public string VersionDisplay { get; set; }

    public string DownloadUrl { get; set; }
}
