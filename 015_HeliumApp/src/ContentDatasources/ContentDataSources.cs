/*
 * Holds the value lists behind the app's string and choice collections: a dictionary of string
 * collections keyed by names such as TE_ARTIST, plus fixed lists of file types, release types,
 * temperatures, popularities, link types and qualities built in the constructor. One shared
 * instance is created lazily through Instance. Its constructor loads the dictionary from the JSON
 * file at TalrofenHelpers.ContentDataSourceFile, or seeds empty lists for the known keys when that
 * file is absent or cannot be parsed. AddToList grows the lists at run time, the *Collection
 * properties hand out sorted copies, and SaveData writes the dictionary back to the same file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Helium.App.UserControls;
using ZalreLia.Abstractions.Types;

namespace Helium.App.ContentDatasources;

public class ContentDataSources
{
    /// <summary>
    /// Backing field for Instance; it stays null until Instance is first read.
    /// </summary>
    private static ContentDataSources _instance;

    /// <summary>
    /// Maps a key such as TE_GENRE to the distinct strings gathered for it. The constructor
    /// replaces it wholesale with the deserialized file, so its key set is whatever the file held,
    /// and it becomes null if the file holds JSON null.
    /// </summary>
    public Dictionary<string, ObservableCollection<string>> Data;

    /// <summary>
    /// Keys that DefaultInit creates empty lists for. AddToList only adds to keys already present
    /// in Data, so a key that is neither here nor in the loaded file never collects values.
    /// </summary>
    private readonly List<string> _knownKeys = [
            "TE_FUNCTION_PERSON", "TE_FUNCTIONS", "TE_COMMANDS", "TE_ARTIST", "TE_ALBUMARTIST", "TE_COMPOSER",
            "TE_TITLE", "TE_GENRE", "TE_ALBUM", "TE_REMIX", "TE_SUBTITLE", "TE_COPYRIGHT", "TE_BANDORCH",
            "TE_CONDUCTOR", "TE_LABEL", "TE_GROUPING", "TE_LYRICIST", "TE_PRODUCED", "TE_STUDIO", "TE_ENCODED_BY",
            "TE_SOFTWARESETTINGS", "TE_CATALOGNUMBER", "TE_ISRC", "TE_ALBUMSUBTITLE", "TE_PARTOFSERIES", "TE_LANGUAGE",
            "TE_MEDIA", "TE_MOOD", "TE_SITUATION", "TE_PREFERENCE", "TE_TEMPO","TE_SINGLECOMMENT",
            "TE_ARTIST_SORT_ORDER", "TE_TITLE_SORT_ORDER", "TE_ALBUM_SORT_ORDER", "TE_ALBUM_ARTIST_SORT_ORDER",
            "TE_ORG_ARTIST", "TE_ORG_TITLE", "TE_ORG_LYRICIST", "TE_ORG_FILENAME",
            "TE_CUSTOM1", "TE_CUSTOM2", "TE_CUSTOM3", "TE_CUSTOM4", "TE_CUSTOM5", "TE_CUSTOM6", "TE_CUSTOM7", "TE_CUSTOM8",
            "TE_CUSTOM9", "TE_CUSTOM10", "TE_ALBUM_VER", "TE_FILE_OWNER", "TE_INITIAL_KEY"
            ];

    /// <summary>
    /// Returns a new collection holding the source items in ascending order under the default
    /// string comparer; the source collection itself is not reordered.
    /// </summary>
    public static ObservableCollection<string> GetSortedData(ObservableCollection<string> source)
    {
        var newData = new ObservableCollection<string>();

        foreach (var d in source.OrderBy(x => x))
        {
            newData.Add(d);
        }

        return newData;
    }

    /// <summary>
    /// Builds a fresh sorted copy of the list stored under tag, so edits to the result do not reach
    /// Data, and every call sorts again. A missing key or a null Data throws inside the try, and
    /// the caller gets an empty collection instead.
    /// </summary>
    public ObservableCollection<string> GetSortedData(string tag)
    {
        try
        {
            var newData = new ObservableCollection<string>();

            foreach (var d in Data[tag].OrderBy(x => x))
            {
                newData.Add(d);
            }

            return newData;
        }
        catch
        {
            return new ObservableCollection<string>();
        }
    }


    /// <summary>
    /// Each property below calls GetSortedData on every read, so reading it again after AddToList
    /// returns the new value in sorted position.
    /// </summary>
    public ObservableCollection<string> TitleCollection => GetSortedData("TE_TITLE");

    /// <summary>
    /// TE_CDSUBTITLE is not in _knownKeys, so after DefaultInit this returns an empty collection
    /// unless the loaded file contained that key.
    /// </summary>
    public ObservableCollection<string> CdSubtitleCollection => GetSortedData("TE_CDSUBTITLE");

    public ObservableCollection<string> SubtitleCollection => GetSortedData("TE_SUBTITLE");

    public ObservableCollection<string> RemixCollection => GetSortedData("TE_REMIX");

    public ObservableCollection<string> AlbumCollection => GetSortedData("TE_ALBUM");

    public ObservableCollection<string> AlbumArtistCollection => GetSortedData("TE_ALBUMARTIST");

    public ObservableCollection<string> GenreCollection => GetSortedData("TE_GENRE");

    public ObservableCollection<string> LabelCollection => GetSortedData("TE_LABEL");

    /// <summary>
    /// These non-string lists are filled once in the constructor and returned directly rather than
    /// copied, unlike the string collections.
    /// </summary>
    private readonly List<AteReltypeItem> _releaseTypes = [];
    public List<AteReltypeItem> ReleaseTypeCollection => _releaseTypes;

    private readonly List<AteTemperatureItem> _temperatures = [];

    public List<AteTemperatureItem> TemperatureCollection => _temperatures;

    private readonly List<UserLinkTypeItem> _userLinkTypes = [];

    public List<UserLinkTypeItem> UserLinkTypeCollection => _userLinkTypes;

    public ObservableCollection<string> ComposerCollection => GetSortedData("TE_COMPOSER");
    public ObservableCollection<string> CopyrightCollection => GetSortedData("TE_COPYRIGHT");
    public ObservableCollection<string> BandOrchCollection => GetSortedData("TE_BANDORCH");
    public ObservableCollection<string> ConductorCollection => GetSortedData("TE_CONDUCTOR");
    public ObservableCollection<string> GroupingCollection => GetSortedData("TE_GROUPING");
    public ObservableCollection<string> LyricistCollection => GetSortedData("TE_LYRICIST");
    public ObservableCollection<string> ProducedCollection => GetSortedData("TE_PRODUCED");
    public ObservableCollection<string> StudioCollection => GetSortedData("TE_STUDIO");
    public ObservableCollection<string> EncodedByCollection => GetSortedData("TE_ENCODED_BY");
    public ObservableCollection<string> SoftwareSettingsCollection => GetSortedData("TE_SOFTWARESETTINGS");
    
    public ObservableCollection<string> CatalogNumberCollection => GetSortedData("TE_CATALOGNUMBER");
    public ObservableCollection<string> IsrcCollection => GetSortedData("TE_ISRC");

    public ObservableCollection<string> AlbumSubtitleCollection => GetSortedData("TE_ALBUMSUBTITLE");

    public ObservableCollection<string> Custom1Collection => GetSortedData("TE_CUSTOM1");
    public ObservableCollection<string> Custom2Collection => GetSortedData("TE_CUSTOM2");
    public ObservableCollection<string> Custom3Collection => GetSortedData("TE_CUSTOM3");
    public ObservableCollection<string> Custom4Collection => GetSortedData("TE_CUSTOM4");
    public ObservableCollection<string> Custom5Collection => GetSortedData("TE_CUSTOM5");
    public ObservableCollection<string> Custom6Collection => GetSortedData("TE_CUSTOM6");
    public ObservableCollection<string> Custom7Collection => GetSortedData("TE_CUSTOM7");
    public ObservableCollection<string> Custom8Collection => GetSortedData("TE_CUSTOM8");
    public ObservableCollection<string> Custom9Collection => GetSortedData("TE_CUSTOM9");
    public ObservableCollection<string> Custom10Collection => GetSortedData("TE_CUSTOM10");

    public ObservableCollection<string> InitialKeyCollection => GetSortedData("TE_INITIAL_KEY");
    public ObservableCollection<string> MoodCollection => GetSortedData("TE_MOOD");
    public ObservableCollection<string> SituationCollection => GetSortedData("TE_SITUATION");
    public ObservableCollection<string> PreferenceCollection => GetSortedData("TE_PREFERENCE");
    public ObservableCollection<string> TempoCollection => GetSortedData("TE_TEMPO");

    public ObservableCollection<string> PartOfSeriesCollection => GetSortedData("TE_PARTOFSERIES");
    public ObservableCollection<string> LanguageCollection => GetSortedData("TE_LANGUAGE");
    public ObservableCollection<string> MediaCollection => GetSortedData("TE_MEDIA");

    public ObservableCollection<string> ArtistSortOrderCollection => GetSortedData("TE_ARTIST_SORT_ORDER");
    public ObservableCollection<string> TitleSortOrderCollection => GetSortedData("TE_TITLE_SORT_ORDER");
    public ObservableCollection<string> AlbumSortOrderCollection => GetSortedData("TE_ALBUM_SORT_ORDER");
    public ObservableCollection<string> AlbumArtistSortOrderCollection => GetSortedData("TE_ALBUM_ARTIST_SORT_ORDER");

    public ObservableCollection<string> OrgArtistCollection => GetSortedData("TE_ORG_ARTIST");
    public ObservableCollection<string> OrgTitleCollection => GetSortedData("TE_ORG_TITLE");
    public ObservableCollection<string> OrgLyricistCollection => GetSortedData("TE_ORG_LYRICIST");
    public ObservableCollection<string> OrgFilenameCollection => GetSortedData("TE_ORG_FILENAME");

    public ObservableCollection<string> AlbumVersionCollection => GetSortedData("TE_ALBUM_VER");
    public ObservableCollection<string> FileOwnerCollection => GetSortedData("TE_FILE_OWNER");

    private readonly List<AtePopularityItem> _popularities = [];

    public List<AtePopularityItem> PopularityCollection => _popularities;

    private readonly List<AteQualityItem> _qualities = [];

    public List<AteQualityItem> QualitiesCollection => _qualities;

    public ObservableCollection<string> ArtistCollection => GetSortedData("TE_ARTIST");

    public ObservableCollection<string> CommandsCollection => GetSortedData("TE_COMMANDS");
    public ObservableCollection<string> FunctionsCollection => GetSortedData("TE_FUNCTIONS");
    public ObservableCollection<string> FunctionPersonCollection => GetSortedData("TE_FUNCTION_PERSON");

    private readonly List<AteFiletypeItem> _fileTypes = [];

    public List<AteFiletypeItem> FileTypeCollection => _fileTypes;

    /// <summary>
    /// Adds a trimmed value to an existing key's list unless an identical string is already there.
    /// A null or empty value or key, a null Data or an unknown key all return without change.
    /// Matching is exact and case-sensitive: with "Rock" stored, " Rock " trims to "Rock" and is
    /// skipped, while "rock" is added. A whitespace-only value passes the empty check and is
    /// trimmed to an empty string before the lookup.
    /// </summary>
    public void AddToList(string key, string? value)
    {
        try
        {
            if (string.IsNullOrEmpty(value)) return;
            if (Data == null) return;
            if (string.IsNullOrEmpty(key)) return;
            if (!Data.TryGetValue(key, out var coll)) return;
            
            var val = value.Trim();
            var i = coll.IndexOf(val);
            
            if (i == -1)
            {
                coll.Add(val);
            }
        }
        catch (Exception ex)
        {
             // Any exception is logged as a warning and swallowed, so callers never see a failure
             // from this method.
             ServiceLocator.Instance.Log.Warning($"Could not add to CDS: {ex.Message} st:{ex.StackTrace}");
        }
    }


    /// <summary>
    /// Gives every known key a fresh empty list, replacing any list already stored under it, then
    /// seeds TE_COMMANDS; it assumes Data is not null.
    /// </summary>
    private void DefaultInit()
    {
        foreach (var key in _knownKeys)
        {
            Data[key] = new ObservableCollection<string>();
        }

        // These are the only default entries; every other list starts empty.
        Data["TE_COMMANDS"].Add("&");
        Data["TE_COMMANDS"].Add(",");
        Data["TE_COMMANDS"].Add("vs.");
        Data["TE_COMMANDS"].Add("feat.");
        Data["TE_COMMANDS"].Add("and");
        Data["TE_COMMANDS"].Add("hands on");
        Data["TE_COMMANDS"].Add("meets");
        Data["TE_COMMANDS"].Add("presents");
        Data["TE_COMMANDS"].Add("battles");
        Data["TE_COMMANDS"].Add("mit");
        Data["TE_COMMANDS"].Add("und");
    }

    public ContentDataSources()
    {
        // Created first so that DefaultInit has a dictionary to fill when the file is missing or
        // fails to parse.
        Data = new Dictionary<string, ObservableCollection<string>>();

        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_MP3 });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_OGG });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_WAVE });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_FLAC });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_AAC });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_M4A });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_MP4 });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_M4B });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_OPUS });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_APE });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_CUSTOM_OPEN });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_WMV });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_ASX });
        _fileTypes.Add(new AteFiletypeItem { FileType = FileType.TYPE_M3U });

        // Release types 0 through 19 inclusive, 20 items in all.
        for (var t = 0; t <= 19; t++)
        {
            _releaseTypes.Add(new AteReltypeItem { ReleaseType = t });
        }

        // Temperatures 0 through 10 inclusive, 11 items in all.
        for (var t = 0; t <= 10; t++)
        {
            _temperatures.Add(new AteTemperatureItem { Temperature = t });
        }

        // The first item pairs value 0 with an empty display name; after it the values run from 10
        // down to 1.
        _popularities.Add(new AtePopularityItem { Popularity = 0, DisplayName = "" });
        _popularities.Add(new AtePopularityItem { Popularity = 10, DisplayName = "Very famous" });
        _popularities.Add(new AtePopularityItem { Popularity = 9, DisplayName = "Famous" });
        _popularities.Add(new AtePopularityItem { Popularity = 8, DisplayName = "Below famous" });
        _popularities.Add(new AtePopularityItem { Popularity = 7, DisplayName = "Well known" });
        _popularities.Add(new AtePopularityItem { Popularity = 6, DisplayName = "Below well known" });
        _popularities.Add(new AtePopularityItem { Popularity = 5, DisplayName = "Known" });
        _popularities.Add(new AtePopularityItem { Popularity = 4, DisplayName = "Below known" });
        _popularities.Add(new AtePopularityItem { Popularity = 3, DisplayName = "Obscure" });
        _popularities.Add(new AtePopularityItem { Popularity = 2, DisplayName = "Below obscure" });
        _popularities.Add(new AtePopularityItem { Popularity = 1, DisplayName = "Unknown" });

        _userLinkTypes.Add(new UserLinkTypeItem { LinkType = Types.UserLinkType.Url });
        _userLinkTypes.Add(new UserLinkTypeItem { LinkType = Types.UserLinkType.Email });
        _userLinkTypes.Add(new UserLinkTypeItem { LinkType = Types.UserLinkType.Facebook });
        _userLinkTypes.Add(new UserLinkTypeItem { LinkType = Types.UserLinkType.Google });
        _userLinkTypes.Add(new UserLinkTypeItem { LinkType = Types.UserLinkType.LinkedIn });
        _userLinkTypes.Add(new UserLinkTypeItem { LinkType = Types.UserLinkType.Twitter });

        // Undefined with an empty display name comes first, followed by the grades from Poor up to
        // Excellent.
        _qualities.Add(new AteQualityItem { DisplayName = "", Quality = TrackQuality.Undefined });
        _qualities.Add(new AteQualityItem { DisplayName = "Poor", Quality = TrackQuality.Poor });
        _qualities.Add(new AteQualityItem { DisplayName = "Fair", Quality = TrackQuality.Fair });
        _qualities.Add(new AteQualityItem { DisplayName = "Good", Quality = TrackQuality.Good });
        _qualities.Add(new AteQualityItem { DisplayName = "Very good", Quality = TrackQuality.VeryGood });
        _qualities.Add(new AteQualityItem { DisplayName = "Excellent", Quality = TrackQuality.Excellent });

        // Only the deserialization sits inside the try; an exception from File.ReadAllText
        // propagates out of the constructor.
        if (File.Exists(TalrofenHelpers.ContentDataSourceFile))
        {
            var readText = File.ReadAllText(TalrofenHelpers.ContentDataSourceFile);
            try
            {
                // On success the file's dictionary replaces Data entirely and DefaultInit does not
                // run, so known keys absent from the file get no list and TE_COMMANDS is not
                // seeded.
                Data = JsonSerializer.Deserialize<Dictionary<string, ObservableCollection<string>>>(readText);
            }
            catch (Exception)
            {
                // Deserialize threw before the assignment, so Data is still the empty dictionary
                // created above, and it is filled with the defaults.
                DefaultInit();
            }
        }
        else
        {
            DefaultInit();
        }
    }

    /// <summary>
    /// Writes the whole dictionary as JSON over the file the constructor reads, so values added
    /// through AddToList are only reloaded next time if this has been called.
    /// </summary>
    public void SaveData()
    {
        var x = JsonSerializer.Serialize(Data);
        File.WriteAllText(TalrofenHelpers.ContentDataSourceFile, x);
    }

    /// <summary>
    /// Creates the shared instance on first access, which runs the constructor and its file read at
    /// that moment.
    /// </summary>
    public static ContentDataSources Instance => _instance ??= new ContentDataSources();
}
