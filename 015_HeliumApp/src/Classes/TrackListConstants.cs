/*
 * Gathers string constants whose values spell out their own identifiers, giving callers one place
 * for these names instead of scattered literals. The class holds no instance state; const fields
 * are implicitly static, so members are read as TrackListConstants.Title and no object is needed.
 */
using System;

namespace Helium.App.Classes;

public class TrackListConstants
{
    /// <summary>
    /// Const values are copied into the code that uses them at compile time, so a changed value
    /// takes effect in another assembly only after that assembly is rebuilt.
    /// </summary>
    public const string Favourite = "Favourite";
    public const string CurrentTrack = "CurrentTrack";
    public const string Title = "Title";
    public const string Subtitle = "Subtitle";
    public const string Remix = "Remix";
    public const string Path = "Path";
    public const string Filename = "Filename";
    public const string AlbumArtist = "AlbumArtist";
    /// <summary>
    /// Custom1 to Custom10 form a numbered run with no zero and no padding, so the tenth is
    /// Custom10, not Custom010.
    /// </summary>
    public const string Custom1 = "Custom1";
    public const string Custom2 = "Custom2";
    public const string Custom3 = "Custom3";
    public const string Custom4 = "Custom4";
    public const string Custom5 = "Custom5";
    public const string Custom6 = "Custom6";
    public const string Custom7 = "Custom7";
    public const string Custom8 = "Custom8";
    public const string Custom9 = "Custom9";
    public const string Custom10 = "Custom10";
    public const string Popularity = "Popularity";
    public const string Bitrate = "Bitrate";
    public const string Isrc = "Isrc";
    public const string Artist = "Artist";
    public const string Album = "Album";
    public const string Rating = "Rating";
    public const string Genre = "Genre";
    public const string RelYear = "RelYear";
    public const string RecYear = "RecYear";
    public const string Length = "Length";
    public const string Bpm = "Bpm";
    public const string InitialKey = "InitialKey";
    public const string Language = "Language";
    public const string LastPlayed = "LastPlayed";
    public const string Mood = "Mood";
    public const string Tempo = "Tempo";
    public const string Preference = "Preference";
    public const string Situation = "Situation";
    public const string FileType = "FileType";
    public const string PlayCounter = "PlayCounter";
    public const string Composer = "Composer";
    public const string Lyricist = "Lyricist";
    public const string ReleaseType = "ReleaseType";
    public const string Temperature = "Temperature";
    public const string AlbumGain = "AlbumGain";
    public const string TrackGain = "TrackGain";
    /// <summary>
    /// These UserColumn values match, letter for letter, the unique names that ConvertColumns in
    /// TrackListControlHelpers adds to a saved column layout when missing, and the match there is
    /// case-sensitive.
    /// </summary>
    public const string UserColumn1 = "UserColumn1";
    public const string UserColumn2 = "UserColumn2";
    public const string UserColumn3 = "UserColumn3";
    public const string UserColumn4 = "UserColumn4";
    public const string UserColumn5 = "UserColumn5";
    public const string UserColumn6 = "UserColumn6";
    public const string UserColumn7 = "UserColumn7";
    public const string UserColumn8 = "UserColumn8";
    public const string UserColumn9 = "UserColumn9";
    public const string UserColumn10 = "UserColumn10";
    public const string FullCd = "FullCd";
    public const string CurrentCd = "CurrentCd";
    public const string TotalCds = "TotalCds";
    public const string Frequency = "Frequency";
    public const string AddedDate = "AddedDate";
    public const string Grouping = "Grouping";
    public const string FileSize = "FileSize";
    public const string PartOfSeries = "PartOfSeries";
    public const string AlbumVersion = "AlbumVersion";
    public const string HasLyrics = "HasLyrics";
    public const string Index = "Index";
    public const string OrgYear = "OrgYear";
    public const string Conductor = "Conductor";
    /// <summary>
    /// Comment and Temperature likewise equal names that ConvertColumns adds, and several other
    /// values, such as CatalogNumber or Grouping, equal entries in that file's unsupported-column
    /// lists.
    /// </summary>
    public const string Comment = "Comment";
    /// <summary>
    /// Some unique names in those unsupported-column lists carry a Column suffix, for example
    /// BandOrchColumn or IsrcColumn, so BandOrch and Isrc here do not equal them.
    /// </summary>
    public const string BandOrch = "BandOrch";
    public const string Label = "Label";
    public const string CatalogNumber = "CatalogNumber";
    public const string Pics = "Pics";
    public const string Quality = "Quality";
    public const string Media = "Media";
    public const string Produced = "Produced";
    public const string Copyright = "Copyright";
    public const string Owner = "Owner";
    public const string TotalTracks = "TotalTracks";
    public const string BitsPerSample = "BitsPerSample";
    public const string Added = "Added";
    public const string TitleSortOrder = "TitleSortOrder";
}
