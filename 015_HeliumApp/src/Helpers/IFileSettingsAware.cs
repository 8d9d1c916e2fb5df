namespace Helium.App.Helpers;

/// <summary>
/// A settings object that keeps the full path of the file it was loaded from (SettingsProvider sets it), so it can
/// save itself to the same file.
/// </summary>
public interface IFileSettingsAware
{
	string SettingsFilename { get; set; }
}
