using Helium.Abstractions.Interfaces.Models;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.Abstractions.Interfaces.TagToFilename;

/// <summary>
/// Template expansion by Lornevik.Feature.TagToFilename (the tag editor and the user columns).
/// </summary>
public interface ITagToFilename {
    /// <summary>
    /// Expands the templates held in the file's own tag fields and writes the results back.
    /// </summary>
    public void ProcessAudioFile(ref IIMAudioFile audioFile);

    /// <summary>
    /// replaceFilenameChars controls whether characters illegal in filenames are removed.
    /// </summary>
    public string ApplyStringTemplate(INeonTrack track, string template, bool replaceFilenameChars = true);
}
