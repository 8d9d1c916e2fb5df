/*
 * Enumerations shared across the app: output formats, database kinds, operators for filter rules,
 * date units, limit kinds, navigation pages and artist relation types. Members without explicit
 * values are numbered by position from 0, so inserting one shifts every later number; explicit
 * values stay fixed when members are reordered.
 */
namespace Helium.Abstractions.Types
{
  /// <summary>
  /// Implicit values run from Wave = 0 to AIFF = 10.
  /// </summary>
  public enum ConversionModes
  {
    Wave,
    MP3,
    WMA,
    FLAC,
    Ogg,
    WavPack,
    AAC,
    M4A,
    MP4,
    Opus,
    AIFF,
  }
  
  /// <summary>
  /// The first three members take implicit values 0, 1 and 2, so SQLite = 3 continues that run;
  /// Undefined = 255 stands apart.
  /// </summary>
  public enum DatabaseTypes
  {
    SQLServerCompact,
    SQLServer,
    MySQL,
    SQLite = 3,
    PostgreSQL = 4,
    Firebird = 5,
    Undefined = 255,
  }

  /// <summary>
  /// Values 0 to 6 match PopularityOperators, QualityOperators, RatingOperators and ValueOperators
  /// number for number; InTheLast and NotInTheLast extend the set.
  /// </summary>
  public enum DateOperators
  {
    Is = 0x0,
    IsNot = 0x1,
    IsAtLeast = 0x2,
    IsAtMost = 0x3,
    IsInTheRange = 0x4,
    IsEmpty = 0x5,
    IsNotEmpty = 0x6,
    InTheLast = 0x7,
    NotInTheLast = 0x8,
  }
  
  public enum DynamicDateTypes
  {
    Days,
    Weeks,
    Months,
    Years,
  }

  /// <summary>
  /// And is 0, so a default value of this type is And.
  /// </summary>
  public enum ExpressionCombineType
  {
    And,
    Or,
  }
  
  public enum FileTypeOperators
  {
    Is = 0x0,
    IsNot = 0x1,
  }

  /// <summary>
  /// None is -1 and no member is 0, so default(HeliumRelationTypes) is a value that names no
  /// member.
  /// </summary>
  public enum HeliumRelationTypes
  {
    None = -1,
    Similar = 1,
    InfluencedBy = 2,
    Followers = 3,
    SeeAlso = 4,
    PerformedSongsBy = 5,
    GroupMembers = 6,
    MemberOf = 7,
    Aka = 99,
    // Credit roles the artist relation panel colours (Views/ArtistRelationsSidePanelUserControl).
    DirectedBy = 100,
    WrittenBy = 101,
    Remix = 102,
    Featured = 103,
    PerformingOrchestra = 104,
    Conductor = 105,
    Choir = 106,
    Vocal = 107,
    Producer = 108,
    Percussion = 109,
    Composer = 110,
    // Credit groups of the artist relations diagram (ArtistDetailsVm.BuildCreditGroupsAsync).
    InstrumentCredit = 111,
    ProductionCredit = 112,
    TrackCredit = 113,
  }


  /// <summary>
  /// Same numbers as the first five date operators, without IsEmpty or IsNotEmpty.
  /// </summary>
  public enum LengthOperators
  {
    Is = 0x0,
    IsNot = 0x1,
    IsAtLeast = 0x2,
    IsAtMost = 0x3,
    IsInTheRange = 0x4,
  }
 
  /// <summary>
  /// Implicit values 0 to 18, ending with InitialKey = 18.
  /// </summary>
  public enum LimitToSelectedByType
  {
    None,
    HighestRating,
    LowestRating,
    Artist,
    Album,
    Genre,
    MostPlayed,
    LeastPlayed,
    Random,
    Megabytes,
    Gigabytes,
    Minutes,
    Hours,
    Title,
    MostRecentlyPlayed,
    LeastRecentlyPlayed,
    MostRecentlyAdded,
    LeastRecentlyAdded,
    InitialKey,
  }
  
  /// <summary>
  /// Shares unit names with LimitToSelectedByType at different numbers, e.g. Minutes is 1 here but
  /// 11 there, so a cast between the two changes the meaning.
  /// </summary>
  public enum LimitToType
  {
    None,
    Minutes,
    Hours,
    MB,
    GB,
    Songs,
  }

  public enum NavFilterTypes
  {
    None,
    AlbumReleaseYear,
    AlbumReleaseType,
    TrackGenre,
    Multiple,
  }

  /// <summary>
  /// Explicit values 0 to 29 with no gaps.
  /// </summary>
  public enum NavPageType
  {
    Albums = 0,
    AlbumDetails = 1,
    Artists = 2,
    ArtistDetails = 3,
    Labels = 4,
    LabelDetails = 5,
    PlayQueue = 6,
    Tracks = 7,
    SimilarArtists = 8,
    Playlists = 9,
    Statistics = 10,
    PlayedThisDay = 11,
    SimilarAlbums = 12,
    MusicExplorer = 13,
    TrackDetails = 14,
    SearchResult = 15,
    Genres = 16,
    Years = 17,
    TopStatistics = 18,
    Visualizations = 19,
    MyComputer = 20,
    AlbumInsights = 21,
    ArtistInsights = 22,
    LabelInsights = 23,
    GenreInsights = 24,
    CountryInsights = 25,
    CountryInsight = 26,
    YearInsights = 27,
    TrackInsights = 28,
    Theatre = 29,
  }
  
  public enum PopularityOperators
  {
    Is = 0,
    IsNot = 1,
    IsAtLeast = 2,
    IsAtMost = 3,
    IsInTheRange = 4,
    IsEmpty = 5,
    IsNotEmpty = 6,
  }
  
  public enum QualityOperators
  {
    Is = 0x0,
    IsNot = 0x1,
    IsAtLeast = 0x2,
    IsAtMost = 0x3,
    IsInTheRange = 0x4,
    IsEmpty = 0x5,
    IsNotEmpty = 0x6,
  }
  
  public enum RatingOperators
  {
    Is = 0,
    IsNot = 1,
    IsAtLeast = 2,
    IsAtMost = 3,
    IsInTheRange = 4,
    IsEmpty = 5,
    IsNotEmpty = 6,
  }
  
  /// <summary>
  /// Like FileTypeOperators, only Is = 0 and IsNot = 1.
  /// </summary>
  public enum ReleaseTypeOperators
  {
    Is = 0x0,
    IsNot = 0x1
  }
  
  /// <summary>
  /// Numbered apart from the other operator enums: Is is 2 here but 0 in ValueOperators, so a cast
  /// between them changes the meaning.
  /// </summary>
  public enum TextOperators
  {
    Contains = 0,
    DoesNotContain = 1,
    Is = 2,
    IsNot = 3,
    StartsWith = 4,
    EndsWith = 5,
    IsEmpty = 6,
    IsNotEmpty = 7,
  }
  
  public enum ValueOperators
  {
    Is = 0,
    IsNot = 1,
    IsAtLeast = 2,
    IsAtMost = 3,
    IsInTheRange = 4,
    IsEmpty = 5,
    IsNotEmpty = 6,
  }
}
