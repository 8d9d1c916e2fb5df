/*
 * Exposes the custom gain tool path and its track and album arguments from HeliumGlobal, read
 * afresh on each access.
 */
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.App.Models;

namespace Helium.App.Classes;

public class CustomGainSettings : ICustomGainSettings
{
    public string CustomGainApp => HeliumGlobal.Instance.CustomGainApp;

    public string CustomGainArgsTrack => HeliumGlobal.Instance.CustomGainArgsTrack;

    public string CustomGainArgsAlbum => HeliumGlobal.Instance.CustomGainArgsAlbum;

    public static CustomGainSettings Instance => new CustomGainSettings();

    /// <summary>
    /// True only when a path is set and that file exists at the time of the call.
    /// </summary>
    public bool HasCustomTool => !string.IsNullOrEmpty(CustomGainApp) && File.Exists(CustomGainApp);
}
