using Helium.App.Models.Helpers;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Types;

// The entries of the tag editor's fixed choice lists (ContentDataSources): the value stored and
// the name shown.

public class AteReltypeItem
{
    public int AlbumId { get; set; }

    public int ReleaseType { get; set; }

    public string DisplayName => TalrofenHelpers.ReleaseTypeToString((ReleaseTypes)ReleaseType);

    public override string ToString() => DisplayName;
}

public class AtePopularityItem
{
    public int Popularity { get; set; }

    public string DisplayName { get; set; }

    public override string ToString() => DisplayName;
}

public class AteQualityItem
{
    public TrackQuality Quality { get; set; }

    public string DisplayName { get; set; }

    public override string ToString() => DisplayName;
}

public class AteFiletypeItem
{
    /// <summary>
    /// The file type code the library stores for a track (one of <see cref="FileType"/>).
    /// </summary>
    public int FileType { get; set; }

    public string DisplayName => Types.FileType.GetName(FileType);

    public override string ToString() => DisplayName;
}

/// <summary>
/// The file types the advanced search offers, as the library's file type codes (the values of
/// AudioFileTypes); the mp4 family counts as M4A, Opus as Ogg, the playlists (asx, m3u) have no
/// audio code.
/// </summary>
public static class FileType
{
    public const int TYPE_MP3 = (int)AudioFileTypes.MPEG;
    public const int TYPE_OGG = (int)AudioFileTypes.OGG;
    public const int TYPE_WAVE = (int)AudioFileTypes.WAVE;
    public const int TYPE_FLAC = (int)AudioFileTypes.FLAC;
    public const int TYPE_AAC = (int)AudioFileTypes.AAC;
    public const int TYPE_M4A = (int)AudioFileTypes.M4A;
    public const int TYPE_MP4 = (int)AudioFileTypes.M4A;
    public const int TYPE_M4B = (int)AudioFileTypes.M4A;
    public const int TYPE_OPUS = (int)AudioFileTypes.OGG;
    public const int TYPE_APE = (int)AudioFileTypes.Monkey;
    public const int TYPE_CUSTOM_OPEN = (int)AudioFileTypes.CustomMedia;
    public const int TYPE_WMV = (int)AudioFileTypes.WMA;
    public const int TYPE_ASX = (int)AudioFileTypes.Unknown;
    public const int TYPE_M3U = (int)AudioFileTypes.Unknown;

    public static string GetName(int fileType) => ((AudioFileTypes)fileType).ToString();
}

/// <summary>
/// The kinds of user link the tag editor offers (UserLinkTypeItem.LinkType).
/// </summary>
public static class UserLinkType
{
    public const int Url = 0;
    public const int Email = 1;
    public const int Facebook = 2;
    public const int Google = 3;
    public const int LinkedIn = 4;
    public const int Twitter = 5;
}
