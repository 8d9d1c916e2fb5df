/*
 * Enums shared by the V4 models for access errors, sorting, bitrates, image kinds, audio formats,
 * password storage and release types.
 */
namespace Helium.Api.Models.V4.Types;

public enum AccessErrorType
{
    Unknown = 0,
    AccessDenied = 1,
    FileNotFound = 2
}

/// <summary>
/// No explicit values, so Album is 0 through AddedDate at 3.
/// </summary>
public enum AlbumSortField
{
    Album,
    Artist,
    Year,
    AddedDate
}

public enum BitrateMode
{
    Unknown = 0,
    Custom = 1,
    Constant = 2,
    Variable = 3
}

/// <summary>
/// Information related to the four categories of images we use in the application.
/// </summary>
public enum ImageType
{
    Artist = 0,
    Album = 1, 
    Label = 2, 
    /// <summary>
    /// Values 3 and 4 are unused; Converter is 5 and Other 99.
    /// </summary>
    Converter = 5,
    Other = 99
}

public enum MusicFileType
{
    Mp3 = 0,
    Mp4 = 1,
    M4A = 2,
    Ogg = 3,
    Wma = 4,
    Flac = 5,
    Ape = 6,
    MpPlus = 7,
    Mpc = 8,
    Wv = 9,
    Wave = 10,
    WavePack = 11
}

public enum PasswordFormat
{
    Plain = 0,
    Encrypted = 1
}

public enum ReleaseType
{
   /// <summary>
   /// All sits at -1; members after Unknown count up implicitly from 1, so inserting one shifts
   /// every later value.
   /// </summary>
   All = -1,
   Unknown = 0,     
   SingleMaxi,
   Album,
   Anthology,
   Bootleg,
   Sampler,
   Soundtrack,
   LivePerformance,
   Compilation,
   AudioBook,
   SoundEffects,
   Video,
   DVD,
   Digital,
   EP,
   Custom1,
   Custom2,
   Custom3,
   Custom4,
   Custom5
}

public enum SortOrder
{
    Ascending = 0,
    Descending = 1
}
