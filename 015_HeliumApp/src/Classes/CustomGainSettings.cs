/*
 * Exposes the custom gain tool path and its track and album argument strings, read from the
 * HeliumGlobal singleton on every access.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Models;

namespace Helium.App.Classes;

public class CustomGainSettings : ICustomGainSettings
{
    public string CustomGainApp => HeliumGlobal.Instance.CustomGainApp;
    public string CustomGainArgsTrack => HeliumGlobal.Instance.CustomGainArgsTrack;
    public string CustomGainArgsAlbum => HeliumGlobal.Instance.CustomGainArgsAlbum;
    
    /// <summary>
    /// Each access builds a new object, but every value comes from HeliumGlobal, so all instances
    /// report the same settings.
    /// </summary>
    public static CustomGainSettings Instance => new CustomGainSettings();
    /// <summary>
    /// False when the path is empty or names no existing file.
    /// </summary>
    public bool HasCustomTool => !String.IsNullOrEmpty(CustomGainApp) && File.Exists(CustomGainApp);
}
