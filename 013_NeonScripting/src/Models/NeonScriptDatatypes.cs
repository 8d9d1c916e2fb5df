using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace NeonScripting.Models;

/// <summary>
/// The numeric values are fixed explicitly, so reordering the members would not change the stored
/// values.
/// </summary>
public enum ScriptExportPlaylistType
{
    M3U = 0,
    PLS = 1,
    M3U8 = 2,
    Rekordbox = 3
}

/// <summary>
/// Tag kinds for the delete calls; several can be passed together as an array.
/// </summary>
public enum ScriptTagDeleteTypes
{
    Id3v1 = 0,
    Id3v2 = 1,
    Apev2 = 2,
    Vorbis = 3,
    WMA = 4,
    M4A = 5,
    Lyrics3 = 6,
    WAV = 7,
    AIFF = 8
}

/// <summary>
/// Default picture kind used by AddPictureToFile when none is given.
/// </summary>
public enum ScriptAttachedPictureTypes
{
    Other = 0,
    Cover = 1,
    Artist = 2,
    CoverFrontScan = 3
}

/// <summary>
/// Script configuration,
/// </summary>
public class NeonScriptMetadata
{
    /// <summary>
    /// Readable name of the script
    /// </summary>
    public string ScriptName { get; set; } = string.Empty;

    /// <summary>
    /// Description of what the script does or how it works
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// This is the script filename, ie. <i>RenameAndTagFilesInAlbum.cs</i>
    /// </summary>
    public string EntryPoint { get; set; } = string.Empty;

    /// <summary>
    /// List of additional files needed for the script to run, ie. [ "ScriptUtilities.cs", "ID3V1Detail.cs" ]
    /// </summary>
    public List<string> AdditionalFiles { get; set; } = new();

    /// <summary>
    /// Name of the script author
    /// </summary>
    public string? Author { get; set; }= string.Empty;

    /// <summary>
    /// Scope of script execution, track/album/all (default)
    /// </summary>
    public string? Scope { get; set; } = string.Empty;
    
    /// <summary>
    /// Filename is left out of JSON, so it is never read from or written to the script's metadata
    /// file and is only filled in at run time.
    /// </summary>
    [JsonIgnore]public string? Filename { get; set; } = string.Empty;
}
