using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Helpers;
using NeonScripting.Models;

namespace Helium.App.ScriptTasks;

/// <summary>
/// Expands tag template strings using the metadata
/// from the current <see cref="NeonScriptTrack"/>, via HeliumTrack conversion.
/// </summary>
public static class TagToStringTask
{
    /// <summary>
    /// The script track is converted on each call, so edits the script made earlier are reflected
    /// in the expanded text.
    /// </summary>
    public static string TagToString(NeonScriptTrack track, string template)
    {
        var conv = ServiceLocator.Instance.TagToString;
        var trackConv = NeonScriptTrackToHeliumTrackConverter.FromScriptTrack(track);
        return conv.ApplyStringTemplate(trackConv, template, true);
    }

    /// <summary>
    /// This works like TagToString but goes through the filename template, which is meant to
    /// produce a usable file name.
    /// </summary>
    public static string TagToFilename(NeonScriptTrack track, string template)
    {
        var conv = ServiceLocator.Instance.TagToString;
        var trackConv = NeonScriptTrackToHeliumTrackConverter.FromScriptTrack(track);
        return conv.ApplyFilenameTemplate(trackConv, template, true);
    }
}
