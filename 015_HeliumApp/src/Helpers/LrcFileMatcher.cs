using System;
using System.IO;
using System.Linq;

namespace Helium.App.Helpers;

/// <summary>
/// Finds the synchronised lyrics file (.lrc) that belongs to an audio file: the file of the same name beside it.
/// </summary>
public static class LrcFileMatcher
{
    /// <summary>
    /// The .lrc file in the audio file's folder whose name (without extension) is the audio file's, in any letter
    /// case; empty when there is none.
    /// </summary>
    public static string GetMatchedFilename(string audioFilename)
    {
        var folder = Path.GetDirectoryName(audioFilename);
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return string.Empty;
        var name = Path.GetFileNameWithoutExtension(audioFilename);
        return Directory.EnumerateFiles(folder, "*.lrc")
            .FirstOrDefault(x => string.Equals(Path.GetFileNameWithoutExtension(x), name, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
    }
}
