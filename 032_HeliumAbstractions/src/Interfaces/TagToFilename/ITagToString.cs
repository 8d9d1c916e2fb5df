/*
 * Declares template expansion over track, album and artist data. It produces file names and
 * display strings from templates and can process audio files and tracks in place.
 */
using Helium.Abstractions.Interfaces.Models;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.Abstractions.Interfaces.TagToFilename;

public interface ITagToString {
    public string ApplyFilenameTemplate(INeonTrack track, string template, bool addExtension = true);
    
    /// <summary>
    /// Both Process methods take their argument by ref, so an implementation may replace the
    /// caller's variable with a different instance.
    /// </summary>
    public void ProcessAudioFile(ref IIMAudioFile audioFile);
    
    public void ProcessNeonTrack(ref INeonTrack track);

    /// <summary>
    /// The flag turns on replacement of filename characters by default, and ApplyFilenameTemplate
    /// adds the extension by default.
    /// </summary>
    public string ApplyStringTemplate(INeonTrack track, string template, bool replaceFilenameChars = true);
    
    public string ApplyStringTemplate(INeonAlbum album, string template, TagToStringExtraData extraData);
    
    public string ApplyStringTemplate(INeonArtist artist, string template);
}
