using System;
using System.IO;
using System.IO.Packaging;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Media;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Templates;
using Helium.App.Models.Types;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.SharedResources;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats;
using ZalreLia.TagFormats.ID3v2;
using Helium.Models;
using NLog;

namespace Helium.App.Models;

public partial class HeliumGlobal : IIMTagSettings, IPluginEngineSettings, IGeneralSettings, IWebServiceSettings, Helium.Abstractions.Interfaces.Upnp.IUpnpServiceSettings, ICustomFieldMapper, IExtendedLogging, IApplicationPaths
{
    private static readonly Lock _lockObject = new();

    [JsonIgnore]
    private static HeliumGlobal _instance;
    
    /// <summary>
    /// Provides the default constructor.
    /// </summary>
    public HeliumGlobal()
    {
        ViewColumnSorting = new Dictionary<ViewTypes, List<ViewColumnSortHolder>>();
        StatusBarHelper = new StatusBarHelper();
        ActiveRsbTabOrder = new List<RsbCheckableItem>();
        DateTime now = DateTime.Now;
        LogFilename = string.Format("{6}-{0:0000}-{1:00}-{2:00}-{3:00}-{4:00}-{5:00}.txt", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, HeliumSharedConstants.Application.Name.ToLower());
    }

    [JsonInclude]
    public Dictionary<ViewTypes, List<ViewColumnSortHolder>> ViewColumnSorting;

    [JsonIgnore]
    public StatusBarHelper StatusBarHelper;

    /// <summary>
    /// Gets or sets display initial key as chord (instead of key).
    /// </summary>
    public bool DisplayInitialKeyAsChord { get; set; }

    public bool CdRipEnableRetry { get; set; }

    public int CdRipSpeed { get; set; }

    public bool PlayOnDoubleClickInSplitMode { get; set; }

    public int AlbumQueueMode { get; set; }

    public int AlbumScrollStep { get; set; }

    /// <summary>
    /// Gets or sets the active RSB tab order.
    /// </summary>
    public List<RsbCheckableItem> ActiveRsbTabOrder { get; set; }

    public int WaveformHue { get; set; }

    /// <summary>Edge the floating options/tools panel docks to.</summary>
    public ToolbarDock ToolbarDock { get; set; }

    /// <summary>Legacy compatibility shim — always false. <see cref="ToolbarDock"/> is the source of truth.</summary>
    [JsonPropertyName("VerticalToolbar")]
    public bool LegacyVerticalToolbar { get => false; set { if (value && ToolbarDock == ToolbarDock.Top) ToolbarDock = ToolbarDock.Right; } }

    /// <summary>
    /// Gets or sets hide empty fields.
    /// </summary>
    public bool AdHideEmpty { get; set; }

    /// <summary>
    /// Gets or sets show the labels of the fields.
    /// </summary>
    public bool AdShowLabels { get; set; }

    /// <summary>
    /// Gets or sets field 1.
    /// </summary>
    public int AdField1 { get; set; }

    /// <summary>
    /// Gets or sets field 2.
    /// </summary>
    public int AdField2 { get; set; }

    /// <summary>
    /// Gets or sets field 3.
    /// </summary>
    public int AdField3 { get; set; }

    /// <summary>
    /// Gets or sets field 4.
    /// </summary>
    public int AdField4 { get; set; }

    /// <summary>
    /// Gets or sets field 5.
    /// </summary>
    public int AdField5 { get; set; }

    /// <summary>
    /// Gets or sets field 6.
    /// </summary>
    public int AdField6 { get; set; }

    /// <summary>
    /// Gets or sets field 7.
    /// </summary>
    public int AdField7 { get; set; }

    /// <summary>
    /// Gets or sets field 8.
    /// </summary>
    public int AdField8 { get; set; }

    /// <summary>
    /// Gets or sets field 9.
    /// </summary>
    public int AdField9 { get; set; }

    /// <summary>
    /// Gets or sets field 10.
    /// </summary>
    public int AdField10 { get; set; }

    /// <summary>
    /// Gets or sets field 11.
    /// </summary>
    public int AdField11 { get; set; }

    /// <summary>
    /// Gets or sets field 12.
    /// </summary>
    public int AdField12 { get; set; }

    /// <summary>
    /// Gets or sets field 13.
    /// </summary>
    public int AdField13 { get; set; }

    /// <summary>
    /// Gets or sets field 14.
    /// </summary>
    public int AdField14 { get; set; }

    public bool JsScriptsActive { get; set; }

    /// <summary>
    /// Gets or sets the new spectrogram color.
    /// 0 = Audition
    /// 1 = Adobe
    /// 2 = Sox
    /// 3 = Dark Sahdow
    /// 4 = Dark Secondary
    /// 5 = Light colors.
    /// </summary>
    public int NewSpectrogramColor { get; set; }

    public int NewWaveFormColor { get; set; }

    public bool FilterColumnsInPq { get; set; }

    /// <summary>
    /// Gets or sets download album reviews via download even if having valid Discogs Ids.
    /// </summary>
    public bool DownloadAlwaysUseDiscogs { get; set; }

    public string ActiveUrl { get; set; }

    public bool UseOptimizedAlbumTemplate { get; set; }

    public double TheatreModeRdbWidth { get; set; }

    public bool AutoDownloadLyrics { get; set; }

    public bool ApplyDownloadedLyricsToTags { get; set; }

    public bool DownloadLyricsExactMatching { get; set; }

    public bool AutoDownloadArtistInfo { get; set; }

    public double ArtistCarouselHeight { get; set; }

    public bool IncludeRemixesInAllTracks { get; set; }

    public bool GroupedTeModeEnabled { get; set; }

    public bool EmbeddedTagEditor { get; set; }

    public bool MultiSelectArtists { get; set; }

    public bool EnablePreventSleep { get; set; }

    public ArtistGroupModes ArtistGroupMode { get; set; }

    public ArtistSubGroup ArtistSubGroup { get; set; }

    public bool ArtistGroupingDescending { get; set; }

    public bool ArtistSubGroupingDescending { get; set; }

    public AlbumGroupModes AlbumGroupMode { get; set; }

    public bool AlbumGroupingDescending { get; set; }

    public AlbumViewTemplate AlbumViewTemplate { get; set; }

    public AlbumViewTemplate ArtistAlbumViewTemplate { get; set; }

    public ArtistViewTemplate ArtistViewTemplate { get; set; }

    public LabelViewTemplate LabelViewTemplate { get; set; }

    public ThumbnailSize ThumbnailSizeCarousel { get; set; }

    public bool AvoidForceCacheOnDatabaseChange { get; set; }

    public bool HideExploreInTagEditor { get; set; }

    public bool DoNotCropAndScalePictures { get; set; }

    public bool DisableCornerRadius { get; set; }

    public bool InsightBackground { get; set; }

    public bool ResolveDiscogsLinks { get; set; }

    public bool DefaultToDiscogsIds { get; set; }

    public double DiscogsSelectMatchLeftCd { get; set; }

    public double DiscogsSelectMatchTopCd { get; set; }

    public bool EditMartOverwritePictures { get; set; }

    public bool EditMartSkipVisualMatches { get; set; }

    public bool EditMartTakeFirstMatchByName { get; set; }

    public double EditMartLsbWidth { get; set; }

    public double DiscogsArtistResultLsbWidth { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether auto compare in preview or not.
    /// </summary>
    public bool AutoCompareInPreview { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether auto compare after download or not.
    /// </summary>
    public bool AutoCompareAfterDownload { get; set; }

    public List<string> DiscogsFilter { get; set; }

    public int AlbumInfoWidth { get; set; }

    public string[] DisabledPictureScripts { get; set; }

    public int PictureDownloadMode { get; set; }

    public TrackViewTemplate TrackViewTemplate { get; set; }

    public TrackViewTemplate TrackViewTemplateAd { get; set; }

    public TrackViewTemplate MyComputerViewTemplate { get; set; }

    public string SelectedToolbarAction1Name { get; set; }

    public int SelectedToolbarAction1Id { get; set; }

    public string SelectedToolbarAction2Name { get; set; }

    public int SelectedToolbarAction2Id { get; set; }

    public string SelectedToolbarAction3Name { get; set; }

    public int SelectedToolbarAction3Id { get; set; }

    public string SelectedToolbarScript { get; set; }

    public string SelectedToolbarScriptName { get; set; }

    public bool ForceCachePictures { get; set; }

    public bool SkipCalculateInPlaylists { get; set; }

    public bool IncludeOrphandAlbumsInArtistReleases { get; set; }

    public bool UseToolTipExtraData { get; set; }

    public bool DirectDownloadInRipper { get; set; }

    public bool SpecialRepairVisible { get; set; }

    public bool ExpandAllAlbumsInAlbumDetailsMode { get; set; }

    [JsonIgnore]
    public bool TrackSwitchBlockRendering { get; set; }

    public string LastShader { get; set; }

    public VisModes ShaderVisMode { get; set; }

    // Full quality and the visualizer's first interval (3 s) until the shader settings are saved.
    public float ShaderScale { get; set; } = 1;

    public int ShaderCycleSpeed { get; set; } = 3;

    public string LastFn2TTemplate { get; set; }

    public double RsbNowPlayingHeight { get; set; }

    public int BpmRange { get; set; }

    public bool ShowParentTrackForSubtracks { get; set; }

    public WaveFormColors WaveFormColor { get; set; }

    [JsonIgnore]
    public bool ViewsBarDirty { get; set; }

    public bool DeferredScrolling { get; set; }

    public int TrackListMode { get; set; }

    public bool UseMonoSpaceFonts { get; set; }

    public List<string> CdRipperFolderTemplates { get; set; }

    public List<string> CdRipperTrackTemplates { get; set; }

    public Dictionary<string, string> UserVariables { get; set; }

    public List<int> DisabledNavButtons { get; set; }

    public bool LastImportFailed { get; set; }

    public bool UseStreamerConnection { get; set; }

    public string PartyModePassword { get; set; }

    [JsonIgnore]
    public bool PartyModeActive { get; set; }


    public bool AutoHideWaveform { get; set; }

    public int LastMyComputerType { get; set; }

    public string LastMyComputerPath { get; set; }

    public string PostgrePath { get; set; }

    public string MySqlToolsPath { get; set; }

    public bool ManuallySavePlaylistChanges { get; set; }

    public bool SkipEmptyPlaylistChanges { get; set; }

    public string CustomGainApp { get; set; }

    public string CustomGainArgsTrack { get; set; }

    public string CustomGainArgsAlbum { get; set; }

    public int PostgreConnectionTimeout { get; set; }

    public int PostgrePoolSize { get; set; }

    public bool PostgreDisablePooling { get; set; }

    public double AutoSizeScaling { get; set; }

    /// <summary>
    /// Gets or sets the MySql connection timeout.
    /// </summary>
    public int MySqlConnectionTimeout { get; set; }

    /// <summary>
    /// Gets or sets the SqLite connection timeout.
    /// </summary>
    public int SqLiteConnectionTimeout { get; set; }

    /// <summary>
    /// Gets or sets the MySql connection pool size.
    /// </summary>
    public int MySqlPoolSize { get; set; }

    /// <summary>
    /// Gets or sets the SqLite connection pool size.
    /// </summary>
    public int SqLitePoolSize { get; set; }

    /// <summary>
    /// Gets or sets the SqLite connection disable pooling.
    /// </summary>
    public bool SqLiteDisablePooling { get; set; }

    /// <summary>
    /// Gets or sets the auto size columns.
    /// auto size columns when sorting.
    /// </summary>
    public bool AutoSizeColumns { get; set; }

    /// <summary>
    /// Gets or sets the MySql disable pooling.
    /// </summary>
    public bool MySqlDisablePooling { get; set; }

    /// <summary>
    /// Gets or sets the MySql connection ping interval.
    /// </summary>
    public int MySqlPingInterval { get; set; }

    /// <summary>
    /// Gets or sets the MySql local failover mode.
    /// </summary>
    public bool MySqlLocalFailover { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use MySql comporession.
    /// </summary>
    public bool MySqlUseCompression { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show smart play.
    /// </summary>
    public bool PlayerUiHideSmartPlay { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show visualizations.
    /// </summary>
    public bool PlayerUiHideVisualizations { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show Auto enqueue.
    /// </summary>
    public bool PlayerUiHideAutoEnqueue { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show CrossFade.
    /// </summary>
    public bool PlayerUiHideCrossfade { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show Repeat PlayQueue.
    /// </summary>
    public bool PlayerUiHideRepeatPlayQueue { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show Shuffle PlayQueue.
    /// </summary>
    public bool PlayerUiHideShufflePlayQueue { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show Equalizer.
    /// </summary>
    public bool PlayerUiHideEqualizer { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show Queue.
    /// </summary>
    public bool PlayerUiHideQueue { get; set; }

    /// <summary>
    /// Gets or sets the Player UI not show Cast To....
    /// </summary>
    public bool PlayerUiHideCastTo { get; set; }

    /// <summary>
    /// Gets or sets the Validate connections.
    /// </summary>
    public bool ValidateConnections { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we hide suggest tracks.
    /// </summary>
    public bool HideSuggestedTracks { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we hide the album tracks.
    /// </summary>
    public bool HideSuggestedAlbums { get; set; }

    /// <summary>
    /// Gets or sets the top blur.
    /// </summary>
    public int TopBlur { get; set; }

    /// <summary>
    /// Gets or sets the top opacity.
    /// </summary>
    public double TopOpacity { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the dock VIS state in RSB is used or not.
    /// </summary>
    [JsonIgnore]
    public bool DockVisInRightSidebarState { get; set; }

    /// <summary>
    /// Gets or sets the theatre mode background.
    /// </summary>
    public string TheatreModeBg { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should shuffle play queue.
    /// </summary>
    public bool ShufflePlayQueue { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we repeat play queue.
    /// </summary>
    public bool RepeatPlayQueue { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the drop to playlist command is shown.
    /// </summary>
    public bool ShowDropToPlaylist { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we show the moods button.
    /// The button is showed in edit mode.
    /// </summary>
    public bool ShowMoodsButton { get; set; }

    public int DesktopAlertTime { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we disable the window overlay for icon.
    /// </summary>
    public bool DisableWindowOverlay { get; set; }

    public bool RepeatTrack { get; set; }

    [JsonIgnore]
    public string ActiveNodeFilter { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should group in album details or not.
    /// </summary>
    public bool NoGroupingInAlbumDetails { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should always override the artist name in rename tool.
    /// </summary>
    public bool OverrideAlbumArtistInRenameTool { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should read the album artust from TPE2. for Ipod generated releases..
    /// </summary>
    public bool ReadAlbumArtistFromTPE2 { get; set; }

    /// <summary>
    /// Gets or sets the DuplicateFinderUseExactMatch.
    /// </summary>
    public bool DuplicateFinderUseExactMatch { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to try saving the bpm as int or not.
    /// </summary>
    public bool SaveBpmAsInt { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we double click in track list to add a single track.
    /// </summary>
    public bool AddSingleTrackOnDoubleClick { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether track info should be sent or not.
    /// </summary>
    public bool DisableTrackTelemetry { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether "Change picture" should always open the album folder.
    /// </summary>
    public bool AlwaysOpenAlbumFolderChangeAlbumPicture { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the simple search is exac or not.
    /// </summary>
    public bool SimpleSearchExact { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the navigation bar spans the full width.
    /// </summary>
    public bool NavbarFullWidth { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should hide the cover overlay controls (edit, play, goto) or not.
    /// </summary>
    public bool HideThumbnailOverlayControls { get; set; }

    /// <summary>
    /// Gets or sets the default filename format of the CD ripper.
    /// </summary>
    public string CdRipperDefaultFilenameFormat { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should disable hyperlinks in tracklists or not.
    /// </summary>
    public bool DisableHyperlinksInTracklists { get; set; }

    /// <summary>
    /// Gets or sets the font scaling factor. Normal is 1.0. Larger values make everything bigger.
    /// </summary>
    [JsonIgnore]
    public double FontScaleFactor { get; set; } = 1.0;

    /// <summary>
    /// Gets or sets a value indicating whether we are hiding the waveforms in the track preview window.
    /// </summary>
    public bool HideWaveFormInSplitter { get; set; }

    /// <summary>
    /// Gets or sets the MySQL dump path, if no path is set the system will use the %path% variable.
    /// </summary>
    public string MySqlDumpPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use thumbnails or full images.
    /// If you have a large library you want to avoid this, but want to see full size images instead.
    /// </summary>
    public bool DisableThumbnails { get; set; }

    public static bool UseOldDialogs => true;

    [JsonIgnore]
    public DatabaseTypes ActiveDatabaseType { get; private set; }

    /// <summary>
    /// Sets the active database type. As SQLLite is only supported in IMServer, we can safely override the mysql setting.
    /// </summary>
    /// <param name="databaseType">is the database type.</param>
    public void SetActiveDatabaseType(DatabaseTypes databaseType)
    {
        ActiveDatabaseType = databaseType;
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show the pitch control in player or not.
    /// </summary>
    public bool ShowPitchControlInPlayer { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to clear the temporary play queue before play new tracks.
    /// </summary>
    public bool ClearPlayQueueOnPlay { get; set; }

    /// <summary>
    /// Gets or sets the MP3 format color.
    /// </summary>
    public Color MpegFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the OGG format color.
    /// </summary>
    public Color OggFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the FLAC format color.
    /// </summary>
    public Color FlacFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the MPC format color.
    /// </summary>
    public Color MpegPlusFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the WMA format color.
    /// </summary>
    public Color WmaFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the Monkey format color.
    /// </summary>
    public Color MonkeyFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the AAC format color.
    /// </summary>
    public Color AacFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the M4A/MP4 format color.
    /// </summary>
    public Color Mp4FormatColor { get; set; }

    /// <summary>
    /// Gets or sets the WAV format color.
    /// </summary>
    public Color WaveFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the WAVPack format color.
    /// </summary>
    public Color WavPackFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the AIFF format color.
    /// </summary>
    public Color AiffFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the DSF format color.
    /// </summary>
    public Color DsfFormatColor { get; set; }

    /// <summary>
    /// Gets or sets the OPUS format color.
    /// </summary>
    public Color OpusFormatColor { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we save ID3v2 in UTF8 or not.
    /// </summary>
    public bool SaveId3V2InUtf8 { get; set; }

    /// <summary>
    /// Gets or sets the last used folder.
    /// </summary>
    public string LastUsedFolder { get; set; }

    /// <summary>
    /// Gets or sets the last selected folder.
    /// </summary>
    public string LastSelectFolder { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether change to album details or not when starting a new play queue.
    /// </summary>
    [JsonIgnore]
    public bool ChangeToAlbumDetails { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we are using a smaller icon set in root navigation bar.
    /// </summary>
    public bool SmallNavigationBarIcons { get; set; }

    public Color BlueToolbarColor { get; set; }

    public Color GreenToolbarColor { get; set; }

    public Color RedToolbarColor { get; set; }

    public Color PinkToolbarColor { get; set; }

    public Color YellowToolbarColor { get; set; }

    public Color GreyToolbarColor { get; set; }

    public Color AquaToolbarColor { get; set; }

    public Color DarkBlueToolbarColor { get; set; }

    public Color DarkGreenToolbarColor { get; set; }

    public Color DarkRedToolbarColor { get; set; }

    public Color DarkPinkToolbarColor { get; set; }

    public Color DarkYellowToolbarColor { get; set; }

    public Color DarkGreyToolbarColor { get; set; }

    public Color DarkAquaToolbarColor { get; set; }

    public Color LightBlueToolbarColor { get; set; }

    public Color LightGreenToolbarColor { get; set; }

    public Color LightRedToolbarColor { get; set; }

    public Color LightPinkToolbarColor { get; set; }

    public Color LightYellowToolbarColor { get; set; }

    public Color LightGreyToolbarColor { get; set; }

    public Color LightAquaToolbarColor { get; set; }

    public string ActiveLanguageFile { get; set; }

    [JsonIgnore]
    public bool AutoCalculateBpmOnPlay { get; private set; }

    public void SetAutoCalculateBpmOnPlay(bool state)
    {
        AutoCalculateBpmOnPlay = state;
    }

    [JsonIgnore]
    public bool CalculateTemperatureOnPlay { get; private set; }

    public void SetCalculateTemperatureOnPlay(bool state)
    {
        CalculateTemperatureOnPlay = state;
    }

    [JsonIgnore]
    public bool CalculateKeyOnPlay { get; private set; }

    public void SetCalculateKeyOnPlay(bool state)
    {
        CalculateKeyOnPlay = state;
    }

    [JsonIgnore]
    public bool AutoAudioAnalysis { get; private set; }

    public void SetAutoAudioAnalysis(bool state)
    {
        AutoAudioAnalysis = state;
    }

    /// <summary>
    /// BpmRange holds a DjBpmRange as int. Any value outside the enum falls back to the Auto window
    /// of 70 to 180.
    /// </summary>
    public (int Min, int Max) GetBpmMinMax()
    {
        DjBpmRange range = (DjBpmRange)BpmRange;
        return range switch
        {
            DjBpmRange.Auto => (70, 180),
            DjBpmRange.Range_48_95 => (48, 95),
            DjBpmRange.Range_58_115 => (58, 115),
            DjBpmRange.Range_68_135 => (68, 135),
            DjBpmRange.Range_78_155 => (78, 155),
            DjBpmRange.Range_88_175 => (88, 175),
            DjBpmRange.Range_98_195 => (98, 195),
            DjBpmRange.Range_108_215 => (108, 215),
            DjBpmRange.Range_118_235 => (118, 235),
            DjBpmRange.Range_128_255 => (128, 255),
            _ => (70, 180),
        };
    }

    /// <summary>
    /// Doubles or halves at most once. With Auto (70 to 180), 60 becomes 120 and 200 becomes 100,
    /// but 30 becomes 60, which is still below the window.
    /// </summary>
    public float CorrectBpm(float bpm)
    {
        var (min, max) = GetBpmMinMax();

        if (bpm < min)
        {
            return bpm * 2;
        }
        else if (bpm > max)
        {
            return bpm / 2;
        }
        else
        {
            return bpm;
        }
    }

    /// <summary>
    /// Integer halving truncates. With Auto, 181 becomes 90. In a narrow window a result can land
    /// outside it: in 48 to 95, 96 becomes 48 but 47 becomes 94.
    /// </summary>
    public int CorrectBpm(int bpm)
    {
        var (min, max) = GetBpmMinMax();

        if (bpm < min)
        {
            return bpm * 2;
        }
        else if (bpm > max)
        {
            return bpm / 2;
        }
        else
        {
            return bpm;
        }
    }
    
    public static int GetBpmRange()
    {
        return 120;
    }

    public bool FrwFolderMode { get; set; }

    public bool GenreIsSingleLine { get; set; }

    public bool JoinerGenerateCueFile { get; set; }

    public bool ShowColumnFilters { get; set; }

    public Dictionary<string, string> DupeFinderReplaceList { get; set; }

    public bool FilenameToTagUseFullPath { get; set; }

    public bool HideSearchBar { get; set; }

    public bool HidePlayerBar { get; set; }

    public int DefaultPlaylistId { get; set; }

    public string DefaultPlaylistName { get; set; }

    public bool VolumeHasBeenSet { get; set; }

    public int LastVolume { get; set; }

    public bool SeparateVolumeMixer { get; set; }

    public bool IgnoreStartPendingJobs { get; set; }

    public bool FallbackYear { get; set; }

    public bool ConvertTdrcToTyer { get; set; }

    public PluginMergeMode PluginMergeMode { get; set; }

    public bool HideTextOnIconColumns { get; set; }

    public bool ScrollWindowTitle { get; set; }

    public int FlacRepairThreshold { get; set; }

    /// <summary>
    /// Gets or sets the active Add Filter List.
    /// </summary>
    public string ActiveAddFilters { get; set; }

    public bool FlacBackup { get; set; }

    public string FlacBackupPath { get; set; }

    public double DownloadLyricsWidth { get; set; }

    public bool HideMarkersInWaveForm { get; set; }

    public bool AteAutoSetTotalTracks { get; set; }

    public bool PreloadSongPointSet { get; set; }

    public double PreloadSongPoint { get; set; }

    public bool DirectSoundDeviceSet { get; set; }

    public int DirectSoundDevice { get; set; }

    /// <summary>
    /// Gets or sets the direct sound buffer in ms.
    /// </summary>
    public int DirectSoundBuffer { get; set; }

    /// <summary>
    /// Gets or sets the software mixer buffer in ms.
    /// </summary>
    public int MixerBuffer { get; set; }

    public bool OptimizeGenreView { get; set; }

    public bool SyncDeleteItemsOnDestinationThatDoesNotExistsInSyncList { get; set; }

    public string LastSyncDevice { get; set; }

    public bool NormalizeFilesSync { get; set; }

    public int SmartPlayStartOffset { get; set; }

    public int SmartPlayBreakOffset { get; set; }

    public int SmartPlayOuttroOffset { get; set; }

    public int ConvertCpuCount { get; set; }

    public bool ExportPlaylistAfterSync { get; set; }

    public bool HideOverlaysOnThumbnails { get; set; }

    public bool AddNonLibraryItemsDuringRenameToDatabase { get; set; }

    public int SyncEncodingMode { get; set; }

    public bool ShowAdvancedFilters { get; set; }

    /// <summary>
    /// Biographies and reviews are edited and shown as plain text instead of rich text.
    /// </summary>
    public bool DisableRichTextFormatting { get; set; }

    public bool ShowContentFilter { get; set; }

    public string AlbumViewQuickFilter { get; set; }

    public string ArtistViewQuickFilter { get; set; }

    public string LabelViewQuickFilter { get; set; }

    public string TrackViewQuickFilter { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should keep existing volume when moving items.
    /// </summary>
    public bool KeepExistingVolumeWhenMovingItems { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should clear id3v1.
    /// </summary>
    public bool ClearId3v1 { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we always should remove APE tags until Apple starts supporting them.
    /// </summary>
    public bool DoNotClearApeTagsWhenSavingId3v2 { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether we can modify PCNT or not.
    /// </summary>
    public bool DoNotSavePcntToTags { get; set; }

    /// <summary>
    /// Gets or sets the AddSelectedVolumeId.
    /// </summary>
    public int AddSelectedVolumeId { get; set; }

    /// <summary>
    /// Gets or sets the MusicExplorerVolumeFilter.
    /// </summary>
    public string MusicExplorerVolumeFilter { get; set; }

    /// <summary>
    /// Gets or sets the AlbumVolumeFilter.
    /// </summary>
    public string AlbumVolumeFilter { get; set; }

    /// <summary>
    /// Gets or sets the ArtistVolumeFilter.
    /// </summary>
    public string ArtistVolumeFilter { get; set; }

    /// <summary>
    /// Gets or sets the LabelVolumeFilter.
    /// </summary>
    public string LabelVolumeFilter { get; set; }

    /// <summary>
    /// Gets or sets the TracksVolumeFilter.
    /// </summary>
    public string TracksVolumeFilter { get; set; }

    /// <summary>
    /// Gets or sets the GenreVolumeFilter.
    /// </summary>
    public string GenreVolumeFilter { get; set; }

    /// <summary>
    /// Gets or sets the YearVolumeFilter.
    /// </summary>
    public string YearVolumeFilter { get; set; }

    /// <summary>
    /// Gets or sets the ArtistViewSplitterHeight.
    /// </summary>
    public double ArtistViewSplitterHeight { get; set; }

    public bool ShowTrackListInArtistView { get; set; }

    public double LabelViewSplitterHeight { get; set; }

    public bool ShowTrackListInLabelsView { get; set; }

    public string ActiveYearFilter { get; set; }

    public string ActiveGenreFilter { get; set; }

    public string ActiveTrackFilter { get; set; }

    public string ActiveLabelFilter { get; set; }

    public string ActiveArtistFilter { get; set; }

    public string ActiveAlbumFilter { get; set; }

    public double AlbumViewSplitterHeight { get; set; }

    public bool ShowTrackListInAlbumView { get; set; }

    public bool UseMeFilter { get; set; }

    public bool ApplyMeFilterToTrackList { get; set; }

    public bool JoinerUseNormalization { get; set; }

    public int JoinerEncodingMode { get; set; }

    public string LastBackupPath { get; set; }

    public int MaximumPicturesToDownload { get; set; }

    public double AlbumCarouselHeight { get; set; }

    public string LastMusicExplorerPath { get; set; }

    public string LastMyComputerFolder { get; set; }

    public int DesiredFrameRate { get; set; }

    public bool ShowTopImageOnDetailPages { get; set; }

    public bool NoGroupingInArtistDetails { get; set; }

    public Dictionary<ReleaseTypes, string> ReleaseTypeMapper { get; set; }

    public bool CollapseGenreStyles { get; set; }

    public bool HideGenreStyles { get; set; }

    public bool ShowTracklistInArtistDetailsSplitMode { get; set; }

    public bool UseParenthesisInMultipleArtists { get; set; }

    public string LastAddToPlaylist { get; set; }

    public bool CarouselFlatMode { get; set; }

    public int CarouselItems { get; set; }

    public bool CarouselSkew { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to CenterActiveTrackInPlayQueue.
    /// </summary>
    public bool CenterActiveTrackInPlayQueue { get; set; }

    public bool ShowTracklistInAlbumDetailsSplitMode { get; set; }

    /// <summary>
    /// With no permissions loaded everything is denied, including None. Any tool type not listed
    /// below is also denied.
    /// </summary>
    public bool CanUserExecTool(AccessToolTypes toolType)
    {
        if (ActiveUserPermissions == null)
        {
            return false;
        }
        else if (toolType == AccessToolTypes.NoLimit)
        {
            return true;
        }
        else if (toolType == AccessToolTypes.ManageUsersOptions)
        {
            return ActiveUserPermissions.CanManageUsers;
        }
        else if (toolType == AccessToolTypes.EditTags)
        {
            return ActiveUserPermissions.CanEditTags;
        }
        else if (toolType == AccessToolTypes.MoveRenameDelete)
        {
            return ActiveUserPermissions.CanMoveRenameAndDelete;
        }
        else if (toolType == AccessToolTypes.ChangePicures)
        {
            return ActiveUserPermissions.CanEditPictures;
        }
        else if (toolType == AccessToolTypes.AddUpdateLibrary)
        {
            return ActiveUserPermissions.CanAddUpdateLibrary;
        }
        else if (toolType == AccessToolTypes.BackupRestore)
        {
            return ActiveUserPermissions.CanBackupRestore;
        }
        else if (toolType == AccessToolTypes.AnalyseConvertDuplicates)
        {
            return ActiveUserPermissions.CanAnalyseConvert;
        }
        else if (toolType == AccessToolTypes.RunScripts)
        {
            return ActiveUserPermissions.CanRunScripts;
        }
        else if (toolType == AccessToolTypes.MusicExplorer)
        {
            return ActiveUserPermissions.CanUseMusicExplorerView;
        }
        else if (toolType == AccessToolTypes.ReleasesView)
        {
            return ActiveUserPermissions.CanUseReleasesView;
        }
        else if (toolType == AccessToolTypes.ArtistsView)
        {
            return ActiveUserPermissions.CanUseArtistsView;
        }
        else if (toolType == AccessToolTypes.LabelsView)
        {
            return ActiveUserPermissions.CanUseLabelsView;
        }
        else if (toolType == AccessToolTypes.MyComputerView)
        {
            return ActiveUserPermissions.CanUseMyComputerView;
        }
        else if (toolType == AccessToolTypes.TracksView)
        {
            return ActiveUserPermissions.CanUseTracksView;
        }
        else if (toolType == AccessToolTypes.PlaylistsView)
        {
            return ActiveUserPermissions.CanUsePlaylistsView;
        }
        else if (toolType == AccessToolTypes.GenresView)
        {
            return ActiveUserPermissions.CanUseGenresView;
        }
        else if (toolType == AccessToolTypes.YearsView)
        {
            return ActiveUserPermissions.CanUseYearsView;
        }
        else if (toolType == AccessToolTypes.StatisticsView)
        {
            return ActiveUserPermissions.CanUseStatisticsView;
        }
        else if (toolType == AccessToolTypes.SearchView)
        {
            return ActiveUserPermissions.CanUseSearchView;
        }
        else
        {
            return false;
        }
    }
    
    public int ActiveUserIndex { get; set; }

    /// <summary>
    /// Gets or sets the currently active user permissions.
    /// </summary>
    public Helium.Abstractions.Models.UserPermissions ActiveUserPermissions { get; set; }
    
    public bool? CalculateUserDefinedFields { get; set; }

    public bool ExcludeExtendedPlaylistInfoDuringExport { get; set; }

    public List<string> MeUserColumnNames { get; set; }

    public string ArtistTooltipTemplate { get; set; }

    public string AlbumTooltipTemplate { get; set; }

    public int StartCrossfadeWhenXSecondsRemains { get; set; }

    public bool ExportWithRelativePathsInPlaylists { get; set; }

    public bool MyComputerQtHidden { get; set; }

    public double MyComputerQtWidth { get; set; }

    public double ContentFilterHeight { get; set; }

    public string ContentFilterColumn1Field { get; set; }

    public string ContentFilterColumn2Field { get; set; }

    public string ContentFilterColumn3Field { get; set; }

    public bool MyComputerDoNotScanSubFolders { get; set; }

    public bool ApplyQuickTagChangesWhenDataDiffersMyComputer { get; set; }

    /// <summary>
    /// The tag keys (TE_...) the quick tag editor shows, in order; empty shows them all.
    /// </summary>
    public List<string> QuickTagTemplate { get; set; }

    public bool MultiSelectAlbums { get; set; }

    public int CrossfadeLength { get; set; }

    public bool UseCrossfade { get; set; }

    public bool HideNavigationMenu { get; set; }

    public int PlayCounterUpdateInterval { get; set; }

    public bool StopWhenATrackHasEnded { get; set; }

    public bool FilenameToTagOverwrite { get; set; }

    public double AlbumViewLsbWidth { get; set; }

    public double ArtistViewLsbWidth { get; set; }

    public bool AvoidChangeWaveFormColorToBpm { get; set; }

    public bool HideLettersNavigation { get; set; }

    public ThumbnailRatios ThumbnailRatioAlbums { get; set; }

    public ThumbnailRatios ThumbnailRatioArtists { get; set; }

    public ThumbnailRatios ThumbnailRatioLabels { get; set; }

    public bool CropThumbnails { get; set; }

    public bool NpCollapseSuggestedTracks { get; set; }

    public bool NpCollapseSimilarArtists { get; set; }

    public bool NpCollapseFavouriteTracks { get; set; }

    public bool NpCollapseAlbums { get; set; }

    public bool BioCollapseAllTracks { get; set; }

    public bool BioCollapseBiography { get; set; }

    public double NpPicHeight { get; set; }

    public int NpPicMode { get; set; }

    /// <summary>
    /// Width is ThumbnailSize alone: Large 256, Medium 192, and Small or any other value 144.
    /// </summary>
    [JsonIgnore]
    public int ThumbnailWidth
    {
        get
        {
            switch (ThumbnailSize)
            {
                case ThumbnailSize.Large:
                    return 256;
                case ThumbnailSize.Medium:
                    return 192;
                default:
                    return 144;
            }
        }
    }

    /// <summary>
    /// Height is the width times the ratio. For example, Small 16:9 gives 144 x 9/16 = 81, and
    /// Large 16:10 gives 256 x 10/16 = 160. An unknown ratio or size yields 0.
    /// </summary>
    [JsonIgnore]
    public int ThumbnailHeightAlbums
    {
        get
        {
            int val = 0;
            if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio1_1)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 256;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 192;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 144;
                }
            }
            else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio4_3)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 192;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 144;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 108;
                }
            }
            else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio16_9)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 144;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 108;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 81;
                }
            }
            else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio16_10)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 160;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 120;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 90;
                }
            }

            return val;
        }
    }

    [JsonIgnore]
    public int ThumbnailHeightArtists
    {
        get
        {
            int val = 0;
            if (ThumbnailRatioArtists == ThumbnailRatios.Ratio1_1)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 256;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 192;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 144;
                }
            }
            else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio4_3)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 192;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 144;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 108;
                }
            }
            else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio16_9)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 144;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 108;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 81;
                }
            }
            else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio16_10)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 160;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 120;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 90;
                }
            }

            return val;
        }
    }

    [JsonIgnore]
    public int ThumbnailHeightLabels
    {
        get
        {
            int val = 0;
            if (ThumbnailRatioLabels == ThumbnailRatios.Ratio1_1)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 256;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 192;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 144;
                }
            }
            else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio4_3)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 192;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 144;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 108;
                }
            }
            else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio16_9)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 144;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 108;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 81;
                }
            }
            else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio16_10)
            {
                if (ThumbnailSize == ThumbnailSize.Large)
                {
                    val = 160;
                }
                else if (ThumbnailSize == ThumbnailSize.Medium)
                {
                    val = 120;
                }
                else if (ThumbnailSize == ThumbnailSize.Small)
                {
                    val = 90;
                }
            }

            return val;
        }
    }

    /// <summary>
    /// The cache is always generated at the Large width of 256, whatever ThumbnailSize is.
    /// </summary>
    [JsonIgnore]
    public int ThumbnailCacheWidth
    {
        get
        {
            return 256;
        }
    }

    /// <summary>
    /// Same ratio rule at width 256: 1:1 gives 256, 4:3 gives 192, 16:9 gives 144, 16:10 gives 160,
    /// and anything else gives 0.
    /// </summary>
    [JsonIgnore]
    public int ThumbnailCacheHeightAlbums
    {
        get
        {
            int val = 0;
            if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio1_1)
            {
                val = 256;
            }
            else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio4_3)
            {
                val = 192;
            }
            else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio16_9)
            {
                val = 144;
            }
            else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio16_10)
            {
                val = 160;
            }

            return val;
        }
    }

    [JsonIgnore]
    public int ThumbnailCacheHeightArtists
    {
        get
        {
            int val = 0;
            if (ThumbnailRatioArtists == ThumbnailRatios.Ratio1_1)
            {
                val = 256;
            }
            else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio4_3)
            {
                val = 192;
            }
            else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio16_9)
            {
                val = 144;
            }
            else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio16_10)
            {
                val = 160;
            }

            return val;
        }
    }

    [JsonIgnore]
    public int ThumbnailCacheHeightLabels
    {
        get
        {
            int val = 0;
            if (ThumbnailRatioLabels == ThumbnailRatios.Ratio1_1)
            {
                val = 256;
            }
            else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio4_3)
            {
                val = 192;
            }
            else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio16_9)
            {
                val = 144;
            }
            else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio16_10)
            {
                val = 160;
            }

            return val;
        }
    }

    public bool ShowRemainingTime { get; set; }

    public string LastUsedRenameTemplate { get; set; }

    public string UndefinedReleaseType { get; set; }

    public string DefaultScript { get; set; }

    public bool DefaultForCompatibleModeSet { get; set; }

    public bool PlayQueueIsDocked { get; set; }

    public bool UseTrueId3V24 { get; set; }

    public bool SaveInCompatibleID3v2Mode { get; set; }

    public TrackListLinkTypes UserColumn1Link { get; set; }

    public TrackListLinkTypes UserColumn2Link { get; set; }

    public TrackListLinkTypes UserColumn3Link { get; set; }

    public TrackListLinkTypes UserColumn4Link { get; set; }

    public TrackListLinkTypes UserColumn5Link { get; set; }

    public TrackListLinkTypes UserColumn6Link { get; set; }

    public TrackListLinkTypes UserColumn7Link { get; set; }

    public TrackListLinkTypes UserColumn8Link { get; set; }

    public TrackListLinkTypes UserColumn9Link { get; set; }

    public TrackListLinkTypes UserColumn10Link { get; set; }

    public string PlayerLine1 { get; set; }

    public string PlayerLine2 { get; set; }

    public string PlayerLine3 { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the mode for release view.
    /// </summary>
    public ViewModes ReleasesViewMode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the mode for artist view.
    /// </summary>
    public ViewModes ArtistsViewMode { get; set; }

    public bool ForceCopyAlbumPicturesDuringAdd { get; set; }

    public bool PriorotizePicturesFromTags { get; set; }

    public char MultipleGenreSplitChar { get; set; }

    public string CustomAlbumPictureTemplate { get; set; }

    public string LastMeCopyFolder { get; set; }

    public string LastMeMoveFolder { get; set; }

    public int WmpRenderingTime { get; set; }

    public bool AlbumViewAsList { get; set; }

    public int FontSizeChange { get; set; }

    /// <summary>
    /// Gets or sets the last album id, for legacy view.
    /// </summary>
    public int LastAlbumId { get; set; }

    /// <summary>
    /// Gets or sets the last artist id, for legacy view.
    /// </summary>
    public int LastArtistId { get; set; }

    /// <summary>
    /// Gets or sets the last label id, for legacy view.
    /// </summary>
    public int LastLabelId { get; set; }

    /// <summary>
    /// Gets or sets the last track id, for legacy view.
    /// </summary>
    public int LastTrackId { get; set; }

    public List<CustomTracklistColumn> CustomTrackListColumns { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use RG in.net eq or not.
    /// </summary>
    public bool UseRgWhenEqIsActive { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the visualization should remember if it was active or not.
    /// </summary>
    public bool VisualizationWasActive { get; set; }

    public ReplayGainModes ReplayGainMode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we clear the play queue when we double click on a track.
    /// </summary>
    public bool ClearPlayQueueOnDoubleClick { get; set; }

    public List<KeyToCommand> KeyToCommands { get; set; }

    public string LastUsedPluginName { get; set; }

    public int LastUsedPluginModule { get; set; }

    public int WinampFft { get; set; }

    /// <summary>
    /// Gets or sets the render interval for sonique.
    /// </summary>
    public int SoniqueRenderingTime { get; set; }

    /// <summary>
    /// Gets or sets the render window width for sonique.
    /// </summary>
    public int SoniqueViewPortWidth { get; set; }

    /// <summary>
    /// Gets or sets the render window height for sonique.
    /// </summary>
    public int SoniqueViewPortHeight { get; set; }

    public double? BackgroundOpacity { get; set; }

    public double BackgroundBlur { get; set; }

    public BackgroundPictureModes BackgroundPictureMode { get; set; }

    /// <summary>
    /// Gets or sets the BackgroundOpacity for Artists.
    /// </summary>
    public double? BackgroundOpacityArtists { get; set; }

    /// <summary>
    /// Gets or sets the BackgroundBlur for Artists.
    /// </summary>
    public double BackgroundBlurArtists { get; set; }

    /// <summary>
    /// Gets or sets the BackgroundPictureMode for artists.
    /// </summary>
    public BackgroundPictureModes BackgroundPictureModeArtists { get; set; }

    public bool DisableAutoCheckForUpdates { get; set; }

    public ThumbnailSize ThumbnailSize { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether equalizer is active or not.
    /// </summary>
    public bool EqActive { get; set; }

    /// <summary>
    /// Gets or sets the active equalizer.
    /// </summary>
    public EqItem ActiveEq { get; set; }

    public string TagEditorTemplateFile { get; set; }

    /// <summary>
    /// Gets or sets the TagEditorLyricsHeight.
    /// </summary>
    public int TagEditorLyricsHeight { get; set; }

    /// <summary>
    /// Gets or sets the TagEditorBioHeight.
    /// </summary>
    public int TagEditorBioHeight { get; set; }

    /// <summary>
    /// Gets or sets the TagEditorPicturesHeight.
    /// </summary>
    public int TagEditorPicturesHeight { get; set; }

    /// <summary>
    /// Gets or sets the TagEditorCommentsHeight.
    /// </summary>
    public int TagEditorCommentsHeight { get; set; }

    /// <summary>
    /// Gets or sets the TagEditorTxxxHeight.
    /// </summary>
    public int TagEditorTxxxHeight { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether to copy pictures found in tags to the default album folder when adding tracks to the library.
    /// </summary>
    public bool CopyPicturesToAlbumFolder { get; set; }

    public int WaveformUpdateInterval { get; set; }

    public int WaveformHeight { get; set; }

    public bool ShowWaveForm { get; set; }

    public VisualizationType VisualizationType { get; set; }

    public SpectogramQuality SpectogramQuality { get; set; }

    public SpectogramColorScheme SpectogramColorScheme { get; set; }

    public double SpectogramScaling { get; set; }

    public bool UseColoredIcons { get; set; }

    public string ColorThemeFileName { get; set; }

    [JsonIgnore]
    public bool UseLightTheme { get; set; } = false;

    [JsonIgnore]
    public ColorThemeDefinition ActiveTheme { get; set; }

    [JsonIgnore]
    public bool UseWarmColors => false;

    public bool ShowAlerts { get; set; }

    public bool ShowAlertsOnlyWhenHeliumIsNotActive { get; set; }

    public bool ShowStartupWizard { get; set; }

    public bool ShowMainMenuHint { get; set; }

    /// <summary>
    /// Gets or sets the webservice port, for .NET 4.x+ only.
    /// </summary>
    public int WebservicePort { get; set; }

    public bool McpServerEnabled { get; set; }

    public int McpServerPort { get; set; }

    public string McpServerToken { get; set; }

    /// <summary>Max search results returned by search_music per call (ATTACH path only). 0 = no limit.</summary>
    public int McpMaxResults { get; set; }

    public AiProvider AiProvider { get; set; }
    public AiConnectionMode AiConnectionMode { get; set; }
    public string? AiModel { get; set; }
    public Dictionary<AiProvider, string> AiProtectedApiKeys { get; set; } = [];

    /// <summary>
    /// Gets or sets the UpnpCastPort.
    /// </summary>
    public int UpnpCastPort { get; set; }

    /// <summary>
    /// Gets or sets the MuteLocalWhileCasting.
    /// </summary>
    public bool MuteLocalWhileCasting { get; set; }

    /// <summary>
    /// Gets or sets the UpnpDeviceDiscovery.
    /// </summary>
    public bool UpnpDeviceDiscovery { get; set; }

    /// <summary>
    /// Gets or sets the RenameFilesMoveRemaining.
    /// </summary>
    public bool RenameFilesMoveRemaining { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we are using sort orders fields when adding tracks.
    /// </summary>
    public bool UseSortOrder { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to show sort order values (if not configured) values like - and The are not shown in tables.
    /// </summary>
    public bool ShowSortOrderValues { get; set; }

    public string LogFilename { get; private init; }

    /// <summary>
    /// Gets or sets the current file being processed - this is used to ensure that the same file is not tried moved forever...
    /// </summary>
    public string CurrentFile { get; set; }

    public bool UseGlobalHotkeys { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we are using extended logging or not.
    /// </summary>
    public bool ExtendedLogging { get; set; }

    public bool LogUPnP { get; set; }

    public bool RsbVisible { get; set; }

    public double ContentWidth { get; set; }

    public double RsbWidth { get; set; }

    public bool CdRipperAlbumPane { get; set; }

    public int CdRipEncodingMode { get; set; }

    public string CdRipDestPath { get; set; }

    public bool AlbumPaneVisible { get; set; }

    public double AlbumPaneContentWidth { get; set; }

    public double AlbumPaneRsbWidth { get; set; }

    public int SplitterEncodingMode { get; set; }

    public bool SplitterOutputToSamePath { get; set; }

    public bool SplitterAddToDatabase { get; set; }

    public bool SplitterRemoveSourceFile { get; set; }

    public int ConvertToEncodingMode { get; set; }

    public bool ConvertToOutputToSamePath { get; set; }

    public bool ConvertToAddToDatabase { get; set; }

    public bool ConvertToDeleteSourceFiles { get; set; }

    public bool ConvertToRemoveFromLibrary { get; set; }

    public int ConvertToConvertConflictMode { get; set; }

    public string ConvertToDestPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should auto calc bpm during add to database.
    /// </summary>
    public bool AutoCalcBpm { get; set; }

    public bool AutoIncTracksActive { get; set; }

    public bool CapitalizerActive { get; set; }

    public bool AutoSetSortOrder { get; set; }

    public string SortOrderWords { get; set; }

    [JsonIgnore]
    public string CustomReleaseType1 { get; set; }

    [JsonIgnore]
    public string CustomReleaseType2 { get; set; }

    [JsonIgnore]
    public string CustomReleaseType3 { get; set; }

    [JsonIgnore]
    public string CustomReleaseType4 { get; set; }

    [JsonIgnore]
    public string CustomReleaseType5 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName1 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName2 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName3 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName4 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName5 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName6 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName7 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName8 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName9 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    [JsonIgnore]
    public string CustomFieldName10 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap1 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap2 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap3 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap4 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap5 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap6 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap7 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap8 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap9 { get; set; }

    /// <summary>
    /// Gets or sets the name of the fields holding our user defined tags.
    /// </summary>
    public string CustomFieldMap10 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength1.
    /// </summary>
    public int CustomMaxLength1 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength2.
    /// </summary>
    public int CustomMaxLength2 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength3.
    /// </summary>
    public int CustomMaxLength3 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength4.
    /// </summary>
    public int CustomMaxLength4 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength5.
    /// </summary>
    public int CustomMaxLength5 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength6.
    /// </summary>
    public int CustomMaxLength6 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength7.
    /// </summary>
    public int CustomMaxLength7 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength8.
    /// </summary>
    public int CustomMaxLength8 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength9.
    /// </summary>
    public int CustomMaxLength9 { get; set; }

    /// <summary>
    /// Gets or sets the CustomMaxLength10.
    /// </summary>
    public int CustomMaxLength10 { get; set; }

    /// <summary>
    /// Gets or sets the last view used.
    /// </summary>
    public int LastView { get; set; }

    /// <summary>
    /// Gets or sets the untitled album text.
    /// </summary>
    public string UntitledAlbum { get; set; }

    /// <summary>
    /// Gets or sets the untitled artist text.
    /// </summary>
    public string UntitledArtist { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether advanced mode or not.
    /// </summary>
    public bool AdvancedViewMode { get; set; }

    /// <summary>
    /// Gets or sets the width of the left side bar in my computer.
    /// </summary>
    public int MyComputerLeftSidebarWidth { get; set; }

    /// <summary>
    /// Gets or sets the width of the left side bar in the year view.
    /// </summary>
    public int YearsLeftSidebarWidth { get; set; }

    /// <summary>
    /// Gets or sets the width of the left side bar in the genre view.
    /// </summary>
    public int GenresLeftSidebarWidth { get; set; }

    /// <summary>
    /// Gets or sets the width of the left side bar in the music explorer.
    /// </summary>
    public int MusicExplorerLeftSidebarWidth { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we use the advanced tag editor.
    /// </summary>
    public bool UseAdvancedTagEditor { get; set; }

    /// <summary>
    /// Gets or sets the value of "various artists".
    /// </summary>
    public string VariousArtists { get; set; }

    public int ActivePlayQueueIndex { get; set; }

    /// <summary>
    /// Gets or sets the ActiveTrackId.
    /// </summary>
    public int ActiveTrackId { get; set; }

    /// <summary>
    /// Gets or sets the PlayQueueId.
    /// </summary>
    public int PlayQueueId { get; set; }

    public int PlayerVolume { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the player volume has been set already.
    /// </summary>
    public bool? PlayerVolumeSet { get; set; }

    /// <summary>
    /// Gets or sets the AlbumImageFolder.
    /// </summary>
    public string AlbumImageFolder { get; set; }

    /// <summary>
    /// Gets or sets the ArtistImageFolder.
    /// </summary>
    public string ArtistImageFolder { get; set; }

    /// <summary>
    /// Gets or sets the LabelImageFolder.
    /// </summary>
    public string LabelImageFolder { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should overwite album images.
    /// </summary>
    public bool OverwriteAlbumImages { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should overwite artist images.
    /// </summary>
    public bool OverwriteArtistImages { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should overwite label images.
    /// </summary>
    public bool OverwriteLabelImages { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to overwrite existing album pictures in tags.
    /// </summary>
    public bool OverwriteExistingAlbumPictureInTags { get; set; }

    /// <summary>
    /// Gets or sets a value indicating wheter we are going to overwrite artist images.
    /// </summary>
    public bool OverwriteExistingArtistPictureInTags { get; set; }
    public bool PictureSupportMode => false;

    [JsonIgnore]
    public string ImageCacheRootFolder { get; set; }

    [JsonIgnore]
    public string ImageCacheFolder => ImageCacheRootFolder;

    /// <summary>
    /// SQL condition every view adds to its queries (the global filter); empty for none.
    /// </summary>
    public string GlobalFilter { get; set; }

    /// <summary>
    /// Views load the extra album data (genres, collections) with the albums.
    /// </summary>
    public bool ExtendedDataLoading { get; set; }

    /// <summary>
    /// Gets or sets the cached sort order field for the artist.
    /// </summary>
    public string StoredArtistSortOrder { get; set; }

    /// <summary>
    /// Gets or sets a value indicating we should avoid sort order update.
    /// </summary>
    public bool AvoidSortOrderUpdate { get; set; }

    public bool AddPicturesFromTags { get; set; }

    public bool UpdateLibraryRemoveUnavailable { get; set; }

    public bool UpdateLibraryRemoveUnavailableRoots { get; set; }

    public string AddLogFile => TalrofenHelpers.AddLogFile;

    public bool UpdateLibraryForceSync { get; set; }

    /// <summary>
    /// Gets or sets the ForceRatingUserId.
    /// </summary>
    public int ForceRatingUserId { get; set; }

    /// <summary>
    /// Gets or sets the active user name.
    /// </summary>
    [JsonIgnore]
    public string ActiveUserName
    {
        // The setter discards input, so a deserialized value cannot override the name looked up
        // from UserManager.
        get => UserManager.GetUserByIndex(ActiveUserIndex)?.UserName;
        set { }
    }

    /// <summary>
    /// Gets the visual name of the active user.
    /// </summary>
    [JsonIgnore]
    public string ActiveUserVisualName => UserManager.GetUserByIndex(ActiveUserIndex)?.VisualName;

    /// <summary>
    /// Gets the active user id.
    /// </summary>
    [JsonIgnore]
    public int ActiveUserId
    {
        // Falls back to the first user when the index matches no one, and to 0 when there are no
        // users. The empty setter makes JSON round-trips harmless.
        get
        {
            TagUser user = UserManager.GetUserByIndex(ActiveUserIndex);
            if (user == null)
            {
                if (UserManager.Users.Count > 0)
                {
                    return UserManager.Users[0].UserId;
                }

                return 0;
            }
            else
            {
                return user.UserId;
            }
        }

        set { }
    }

    /// <summary>
    /// Gets or sets a value indicating whether we should apply default user rating to all users.
    /// </summary>
    public bool ApplyRatingToAllUsers { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should import artist credits or not.
    /// </summary>
    [JsonIgnore]
    public bool ImportArtistCredits => FeatureToggler.ActiveValues.ArtistCreditsEnabled;

    private Streamer.Models.Api.IHeliumUser _heliumUser;

    /// <summary>
    /// Built once from the values at first access. Later changes to ActiveUserIndex or
    /// ApplyRatingToAllUsers reach it only through UpdateDefaultHeliumUser.
    /// </summary>
    public Streamer.Models.Api.IHeliumUser HeliumUser
    {
        get
        {
            if (_heliumUser == null)
            {
                _heliumUser = new ActiveHeliumUser()
                {
                    UserId = ActiveUserId,
                    ApplyRatingToAllUsers = ApplyRatingToAllUsers
                };
            }

            return _heliumUser;
        }
    }

    public void UpdateDefaultHeliumUser(TagUser user)
    {
        HeliumUser.Update(user.UserId, user.UserName, ApplyRatingToAllUsers);
    }

    public bool AutoLogin { get; set; }

    public bool IsDefaultUser { get; set; }

    public bool ApplyUnmatchedRating { get; set; }

    public bool SaveAPICDescInUnicode { get; set; }

    public bool SaveAsId3v23 { get; set; }

    public bool StoreITunesTags { get; set; }

    /// <summary>
    /// Gets or sets the temp path.
    /// </summary>
    public string TempPath
    {
        // Creates the folder on every read, so a temp folder deleted at runtime reappears.
        get
        {
            Directory.CreateDirectory(this._tempPath);
            return _tempPath;
        }

        private set { _tempPath = value; }
    }

    private string _tempPath;

    public int CurrentOperationPhase { get; set; }

    public string MeNodeType { get; set; }

    public string CurrentStringArg { get; set; }

    public string ActiveAudioFile { get; set; }

    public string WmaArtistSeparator { get; set; }

    public bool PadTrackNumbersWithZeros { get; set; }

    public bool ForceClearWaveIntergerTags { get; set; }

    public bool UpdateFileTimeOnSave { get; set; }

    public bool RemoveExistingVorbisFieldsOnSave { get; set; }

    public bool SaveTaggingTime { get; set; }

    public bool ForceClearSubtracks { get; set; }

    public bool SaveVorbisArtistsSeparated { get; set; }

    public bool OverrideReadOnlyAttributeOnSave { get; set; }

    public bool ForceSaveGainTags { get; set; }

    public bool AvoidLoadingPictureData { get; set; }

    public Dictionary<string, bool> BoolProps { get; set; }

    public Dictionary<string, int> IntProps { get; set; }

    public Dictionary<string, string> StringProps { get; set; }

    public Dictionary<string, WindowStateHolder> WindowStates { get; set; }

    public Dictionary<string, bool> DoNotShowAgainValues { get; set; }

    /// <summary>
    /// Gets or sets the ActiveSql - used for logging.
    /// </summary>
    [JsonIgnore]
    public string ActiveSql { get; set; }

    [JsonIgnore]
    public bool HasQueuedMeRefresh { get; set; }

    [JsonIgnore]
    public IUserManager UserManager { get; } = new ZalreLia.Helpers.UserManager();

    public List<NodeType> AvailableRootNodes { get; set; }

    public static List<string> SelectedLabelInfoPlugins
    {
        get
        {
            return new List<string>() { "Discogs plug-in" };
        }
    }

    public static List<string> SelectedArtistInfoPlugins
    {
        get
        {
            return new List<string>() { "Discogs plug-in", "Last.fm" };
        }
    }

    [JsonIgnore]
    public string PluginsPath => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "HeliumPlugins");

    public List<ReleaseTypeWeightMapper> ReleaseTypeWeightMapper { get; set; }

    [JsonIgnore]
    public string RT_Undefined { get; set; }

    public string RT_Maxi { get; set; }

    public string RT_Album { get; set; }

    public string RT_Anthology { get; set; }

    public string RT_Bootleg { get; set; }

    public string RT_Sampler { get; set; }

    public string RT_LivePerformance { get; set; }

    public string RT_Compilation { get; set; }

    public string RT_AudioBook { get; set; }

    public string RT_SoundEffects { get; set; }

    public string RT_Video { get; set; }

    public string RT_DVD { get; set; }

    public string RT_Digital { get; set; }

    public string RT_EP { get; set; }

    public string RT_Soundtrack { get; set; }

    /// <summary>
    /// Custom types read from Instance rather than this, so a non-singleton HeliumGlobal still
    /// returns the singleton's custom names. Unknown values return an empty string.
    /// </summary>
    public string GetReleaseTypeName(ReleaseTypes releaseType)
    {
        return releaseType switch
        {
            ReleaseTypes.Undefined => RT_Undefined,
            ReleaseTypes.Maxi => RT_Maxi,
            ReleaseTypes.Album => RT_Album,
            ReleaseTypes.Anthology => RT_Anthology,
            ReleaseTypes.Bootleg => RT_Bootleg,
            ReleaseTypes.Sampler => RT_Sampler,
            ReleaseTypes.Soundtrack => RT_Soundtrack,
            ReleaseTypes.LivePerformance => RT_LivePerformance,
            ReleaseTypes.Compilation => RT_Compilation,
            ReleaseTypes.AudioBook => RT_AudioBook,
            ReleaseTypes.SoundEffects => RT_SoundEffects,
            ReleaseTypes.Video => RT_Video,
            ReleaseTypes.DVD => RT_DVD,
            ReleaseTypes.Digital => RT_Digital,
            ReleaseTypes.EP => RT_EP,
            ReleaseTypes.Custom1 => Instance.CustomReleaseType1,
            ReleaseTypes.Custom2 => Instance.CustomReleaseType2,
            ReleaseTypes.Custom3 => Instance.CustomReleaseType3,
            ReleaseTypes.Custom4 => Instance.CustomReleaseType4,
            ReleaseTypes.Custom5 => Instance.CustomReleaseType5,
            _ => string.Empty,
        };
    }

    /// <summary>
    /// Creates the mapper only when it is null, with an empty name for every enum value. An
    /// existing mapper that lacks newer enum members is left as it is.
    /// </summary>
    public static void EnsureReleaseTypeTextMapper()
    {
        if (Instance.ReleaseTypeMapper == null)
        {
            _instance.ReleaseTypeMapper = new Dictionary<ReleaseTypes, string>();
            foreach (ReleaseTypes releaseType in Enum.GetValues(typeof(ReleaseTypes)).Cast<ReleaseTypes>())
            {
                _instance.ReleaseTypeMapper[releaseType] = string.Empty;
            }
        }
    }

    /// <summary>
    /// Only Postgre gets the "N" prefix. All other database types get an empty string.
    /// </summary>
    public string DbPrefix
    {
        get
        {
            if (ActiveDatabaseType == DatabaseTypes.PostgreSQL)
            {
                return "N";
            }

            return string.Empty;
        }
    }

    public bool LogGenres { get; set; }

    public bool LogUpdateDatabase { get; set; }

    public bool LogArtistUpdater { get; set; }

    public bool LogAddToDatabase { get; set; }

    public bool LogSqlStatements { get; set; }

    public bool LogRemoteCalls { get; set; }

    /// <summary>
    /// Gets or sets the ActiveMeFilter - memory only.
    /// </summary>
    public string ActiveMeFilter { get; set; }

    private static readonly int[] FileRetryDelaysMs = { 200, 500, 1000 };

    /// <summary>
    /// Lazily loads the process-wide settings under _lockObject, so concurrent first callers share
    /// one load. A missing file, unparseable JSON or an IO failure that outlasts the retries all
    /// fall back to fresh defaults, which are written back to disk at once. The upgrade pass runs
    /// only on a successfully deserialized file. EnsureSettingsData runs on every first load,
    /// whichever path was taken.
    /// </summary>
    public static HeliumGlobal Instance
    {
        get
        {
            // DefaultInit, SaveSettings and the upgrade helpers call Instance again while this
            // scope is held. System.Threading.Lock lets the same thread re-enter, and those nested
            // calls return through the early exit because _instance is already assigned.
            using var _ = _lockObject.EnterScope();

            if (_instance != null)
            {
                return HeliumGlobal._instance;
            }

            string fileName = TalrofenHelpers.AppSettingsFile;
            if (!File.Exists(fileName))
            {
                DefaultInit();
                EnsureFolders();
                SaveSettings();
            }
            else
            {
                bool succeeded = false;
                try
                {
                    // Properties absent from the file keep their CLR defaults (0, false, null,
                    // transparent black). That is why the Ensure and Upgrade passes treat those
                    // values as "not set".
                    _instance = JsonSerializer.Deserialize<HeliumGlobal>(ReadFileWithRetry(fileName), JsonHelpers.JsonOptions(camelCase: false));
                    succeeded = true;
                }
                catch (JsonException)
                {
                    DefaultInit();
                    EnsureFolders();
                    SaveSettings();
                }
                catch (IOException)
                {
                    DefaultInit();
                    EnsureFolders();
                    SaveSettings();
                }

                if (succeeded)
                {
                    // Only a file-loaded instance can hold nulls or zeros from older files.
                    // DefaultInit already sets all of these itself.
                    UpgradeSettingsReadFromFile();
                }
            }

            // This runs after either branch, so every value it guards is filled in before the
            // first caller sees the instance.
            EnsureSettingsData();

            return HeliumGlobal._instance;
        }
    }

    /// <summary>
    /// Must run before TempPath is read, because TempPath's getter passes the stored path straight
    /// to Directory.CreateDirectory.
    /// </summary>
    private static void EnsureFolders()
    {
        string fldr = CommonFolderHelpers.GetTempFolder();
        if (!Directory.Exists(fldr))
        {
            Directory.CreateDirectory(fldr);
        }

        // Stored with a trailing backslash so callers can append file names directly.
        _instance.TempPath = FileSystemHelper.IncludeTrailingBackslash(fldr);

        fldr = TalrofenHelpers.ActionsRootFolder;
        if (!Directory.Exists(fldr))
        {
            Directory.CreateDirectory(fldr);
        }

        EnsureImageFolder(() => Instance.AlbumImageFolder, v => _instance.AlbumImageFolder = v, "pics\\Album Pictures\\");
        EnsureImageFolder(() => Instance.ArtistImageFolder, v => _instance.ArtistImageFolder = v, "pics\\Artist Pictures\\");
        EnsureImageFolder(() => Instance.LabelImageFolder, v => _instance.LabelImageFolder = v, "pics\\Label Pictures\\");

        // Ensure ScriptsPath exists  
        string scriptsPath = TalrofenHelpers.AppScriptsFolder;
        // Failure here is tolerated, unlike the temp and actions folders above, whose exceptions
        // propagate to the caller.
        if (scriptsPath != null)
        {
            try
            {
                if (!Directory.Exists(scriptsPath))
                {
                    Directory.CreateDirectory(scriptsPath);
                }
            }
            catch
            {
                // Scripts folder creation failed — not critical, user may not need default scripts
            }
        }
    }

    /// <summary>
    /// Ensures an image folder exists with fallback: configured path → ProgramData → AppRoot.
    /// </summary>
    private static void EnsureImageFolder(Func<string> getter, Action<string> setter, string relativePath)
    {
        string folder = getter();
        if (folder == null)
        {
            return;
        }

        try
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // Return on success so the fallbacks never replace a usable configured folder.
            return;
        }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }

        try
        {
            string fallback = Path.Combine(TalrofenHelpers.LornevikProgramData, relativePath);
            if (!Directory.Exists(fallback))
            {
                Directory.CreateDirectory(fallback);
            }

            setter(fallback);
            return;
        }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }

        try
        {
            string fallback = Path.Combine(TalrofenHelpers.AppRootFolder, relativePath);
            if (!Directory.Exists(fallback))
            {
                Directory.CreateDirectory(fallback);
            }

            setter(fallback);
        }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }
    }

    private static void DefaultInit()
    {
        // Init all the defaults not set to default automagically (it fixes so NULL values in table can be handled)
        HeliumGlobal._instance = new HeliumGlobal
        {
            AlbumGroupMode = AlbumGroupModes.None,
            MyComputerQtHidden = true,
            ThumbnailSize = ThumbnailSize.Small,
            GenreIsSingleLine = true,
            HideGenreStyles = true,
            ShowAdvancedFilters = false,
            HideLettersNavigation = true,
            ShowAlertsOnlyWhenHeliumIsNotActive = true
        };

        Instance.ActivePlayQueueIndex = -1;
        Instance.ActiveTrackId = -1;
        Instance.UntitledAlbum = "Untitled Album";

        Instance.ShowAlerts = true;
        // This later assignment wins over the initializer's true, so a fresh install ends with
        // false.
        Instance.ShowAlertsOnlyWhenHeliumIsNotActive = false;

        _instance.AlbumImageFolder = Path.Combine(TalrofenHelpers.LornevikProgramData, "pics\\Album Pictures\\");
        _instance.ArtistImageFolder = Path.Combine(TalrofenHelpers.LornevikProgramData, "pics\\Artist Pictures\\");
        _instance.LabelImageFolder = Path.Combine(TalrofenHelpers.LornevikProgramData, "pics\\Label Pictures\\");

        _instance.OverwriteAlbumImages = true;
        _instance.OverwriteArtistImages = true;
        _instance.OverwriteLabelImages = true;

        // Each album-details slot shows its own field, in the order the Visual fields window lists them
        // (AdField1 keeps 0, the album name).
        _instance.AdField2 = 1;
        _instance.AdField3 = 2;
        _instance.AdField4 = 3;
        _instance.AdField5 = 4;
        _instance.AdField6 = 5;
        _instance.AdField7 = 6;
        _instance.AdField8 = 7;
        _instance.AdField9 = 8;
        _instance.AdField10 = 9;
        _instance.AdField11 = 10;
        _instance.AdField12 = 11;
        _instance.AdField13 = 12;
        _instance.AdField14 = 13;

        _instance.ForceRatingUserId = -1;

        _instance.WmaArtistSeparator = " & ";
        _instance.PadTrackNumbersWithZeros = true;
        _instance.UpdateFileTimeOnSave = true;
        _instance.SaveTaggingTime = true;
        Instance.CdRipperAlbumPane = true;

        _instance.AlbumViewTemplate = new AlbumViewTemplate()
        {
            Grouping = AlbumViewGroupingFields.ReleaseYear,
            DescendingGrouping = true,
            SortField1 = AlbumViewSortFields.Album,
            DescendingSort1 = false,
            SortField2 = AlbumViewSortFields.None,
            SortField3 = AlbumViewSortFields.None,
            VisualField1 = AlbumVisualFields.Album,
            VisualField2 = AlbumVisualFields.Artist,
            VisualField3 = AlbumVisualFields.ReleaseYear,
            VisualField4 = AlbumVisualFields.TotalLength,
            VisualField5 = AlbumVisualFields.TotalTracks,
            VisualField6 = AlbumVisualFields.AddedDate,
            VisualField7 = AlbumVisualFields.AlbumSubtitle,            
            VisualField8 = AlbumVisualFields.Label,            
        };

        _instance.ArtistAlbumViewTemplate = new AlbumViewTemplate()
        {
            Grouping = AlbumViewGroupingFields.ReleaseYear,
            DescendingGrouping = true,
            SortField1 = AlbumViewSortFields.Album,
            DescendingSort1 = false,
            SortField2 = AlbumViewSortFields.None,
            SortField3 = AlbumViewSortFields.None,
            VisualField1 = AlbumVisualFields.Album,
            VisualField2 = AlbumVisualFields.Artist,
            VisualField3 = AlbumVisualFields.ReleaseYear,
            VisualField4 = AlbumVisualFields.TotalLength,
            VisualField5 = AlbumVisualFields.TotalTracks,
            VisualField6 = AlbumVisualFields.AddedDate,
            VisualField7 = AlbumVisualFields.AlbumSubtitle,            
            VisualField8 = AlbumVisualFields.Label,            
        };

        _instance.ArtistViewTemplate = new ArtistViewTemplate()
        {
            Grouping = ArtistViewGroupingFields.None,
            DescendingGrouping = true,
            SortField1 = ArtistViewSortFields.ArtistName,
            DescendingSort1 = false,
            SortField2 = ArtistViewSortFields.TotalTracks,
            SortField3 = ArtistViewSortFields.None,
            VisualField1 = ArtistVisualFields.Artist,
            VisualField2 = ArtistVisualFields.Country,
            VisualField3 = ArtistVisualFields.BornName,
            VisualField4 = ArtistVisualFields.FormedBornYear,
            VisualField5 = ArtistVisualFields.DisabandedDiedYear,
            VisualField6 = ArtistVisualFields.IsArtist,
            VisualField7 = ArtistVisualFields.TotalTracks,
            VisualField8 = ArtistVisualFields.ArtistUrl,            
        };

        _instance.LabelViewTemplate = new LabelViewTemplate()
        {
            Grouping = LabelViewGroupingFields.None,
            DescendingGrouping = true,
            SortField1 = LabelViewSortFields.LabelName,
            DescendingSort1 = false,
            SortField2 = LabelViewSortFields.None,
            SortField3 = LabelViewSortFields.None,
            VisualField1 = LabelVisualFields.LabelName,
            VisualField2 = LabelVisualFields.Country,
            VisualField3 = LabelVisualFields.ContactInfo,
            VisualField4 = LabelVisualFields.FormedBornYear,
            VisualField5 = LabelVisualFields.DisabandedDiedYear,
            VisualField6 = LabelVisualFields.LabelUrl,
            VisualField7 = LabelVisualFields.ParentLabel,
        };        

        _instance.AddPicturesFromTags = true;
        _instance.UpdateLibraryRemoveUnavailable = true;

        _instance.PlayerVolume = 127;
        _instance.PlayerVolumeSet = true;

        _instance.PartyModePassword = "Party";

        _instance.OverrideReadOnlyAttributeOnSave = true;

        _instance.WindowStates = new Dictionary<string, WindowStateHolder>();

        _instance.CustomAlbumPictureTemplate = "{{albumartist}} - {{album}}";

        Instance.CustomReleaseType1 = "Demo";
        Instance.CustomReleaseType2 = "Podcast";
        Instance.CustomReleaseType3 = "Projects";
        Instance.CustomReleaseType4 = "Mashup";
        Instance.CustomReleaseType5 = "Custom 5";

        // Tag editors
        Instance.TagEditorLyricsHeight = 256;
        Instance.TagEditorBioHeight = 256;
        Instance.TagEditorPicturesHeight = 340;
        Instance.TagEditorCommentsHeight = 256;
        Instance.TagEditorTxxxHeight = 256;

        // Rename tool
        Instance.SortOrderWords = "The,DJ,MC,El,La,Los,Las,Le,Les";

        // Seconds a track plays before it counts as played (a later start keeps at least 30).
        Instance.PlayCounterUpdateInterval = 30;

        // Reads Count on the list as the constructor leaves it. The list must exist for this check
        // to run.
        if (Instance.ActiveRsbTabOrder.Count == 0)
        {
            List<RsbCheckableItem> defOrder = new List<RsbCheckableItem>
            {
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.PlayQueue, Text = "PlayQueue" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.NowPlaying, Text = "NowPlaying" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.Lyrics, Text = "Lyrics" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.Biography, Text = "Biography" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.AlbumReview, Text = "AlbumReview" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.Visuals, Text = "Visuals" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.AiAssistant, Text = "AiAssistant" },
            };
            Instance.ActiveRsbTabOrder = defOrder;
        }

        // These helpers must follow the assignments above because they read and fill the same
        // instance.
        EnsureCustomNames();
        EnsureReleaseTypeWeightMapper();

        Instance.BackgroundOpacity = 0.4d;
        Instance.BackgroundOpacityArtists = 0.4d;

        Instance.SaveInCompatibleID3v2Mode = true;

        // Ensure that user defined keymappings exists
        CreateDefaultKeymappings();

        // Create custom user columns
        CreateCustomUserColumns();
    }

    private static void EnsureColors()
    {
        // Check if colors are set orelse set default
        Color empty = Color.FromArgb(0, 0, 0, 0);
        if (_instance.MpegFormatColor == empty)
        {
            _instance.MpegFormatColor = Color.FromRgb(23, 54, 93);
        }

        if (_instance.FlacFormatColor == empty)
        {
            _instance.FlacFormatColor = Color.FromRgb(118, 146, 60);
        }

        if (_instance.OggFormatColor == empty)
        {
            _instance.OggFormatColor = Color.FromRgb(55, 96, 146);
        }

        if (_instance.WaveFormatColor == empty)
        {
            _instance.WaveFormatColor = Color.FromRgb(96, 74, 123);
        }

        if (_instance.WmaFormatColor == empty)
        {
            _instance.WmaFormatColor = Color.FromRgb(49, 133, 155);
        }

        if (_instance.Mp4FormatColor == empty)
        {
            _instance.Mp4FormatColor = Color.FromRgb(74, 69, 42);
        }

        if (_instance.MonkeyFormatColor == empty)
        {
            _instance.MonkeyFormatColor = Color.FromRgb(228, 108, 10);
        }

        if (_instance.AacFormatColor == empty)
        {
            _instance.AacFormatColor = Color.FromRgb(148, 55, 52);
        }

        if (_instance.WavPackFormatColor == empty)
        {
            _instance.WavPackFormatColor = Color.FromRgb(38, 38, 38);
        }

        if (_instance.MpegPlusFormatColor == empty)
        {
            _instance.MpegPlusFormatColor = Color.FromRgb(128, 128, 128);
        }

        if (_instance.AiffFormatColor == empty)
        {
            _instance.AiffFormatColor = Color.FromRgb(128, 64, 128);
        }

        if (_instance.DsfFormatColor == empty)
        {
            _instance.DsfFormatColor = Color.FromRgb(128 + 16, 128, 64);
        }

        if (_instance.OpusFormatColor == empty)
        {
            _instance.OpusFormatColor = Color.FromRgb(43, 122, 120);
        }
    }

    /// <summary>
    /// Pads by key, so an existing UserColumnN is never duplicated. If existing keys are out of
    /// order, the padding can add fewer than 10 minus Count entries.
    /// </summary>
    private void EnsureCustomColumns()
    {
        // This will makesure that we have 10 custom user defined columns.
        if (CustomTrackListColumns.Count < 10)
        {
            for (int i = CustomTrackListColumns.Count; i < 10; i++)
            {
                AddCustomCommand($"UserColumn{i + 1}", $"User column {i + 1}", string.Empty);
            }
        }
    }

    /// <summary>
    /// Adds the column only if its key is missing, so user-edited templates are kept.
    /// </summary>
    private static void AddCustomCommand(string key, string displayName, string template)
    {
        CustomTracklistColumn ct = _instance.CustomTrackListColumns.FirstOrDefault(x => x.Key == key);
        if (ct == null)
        {
            _instance.CustomTrackListColumns.Add(new CustomTracklistColumn()
            {
                Key = key,
                DisplayName = displayName,
                Template = template,
            });
        }
    }

    /// <summary>
    /// Inits custom user columns, if they dont exists.
    /// </summary>
    private static void CreateCustomUserColumns()
    {
        if (Instance.CustomTrackListColumns == null)
        {
            Instance.CustomTrackListColumns = new List<CustomTracklistColumn>();
        }

        AddCustomCommand("UserColumn1", "User column 1", "{{title}}{ ({subtitle})}{ [{remix}]}");
        AddCustomCommand("UserColumn2", "User column 2", string.Empty);
        AddCustomCommand("UserColumn3", "User column 3", string.Empty);
        AddCustomCommand("UserColumn4", "User column 4", string.Empty);
        AddCustomCommand("UserColumn5", "User column 5", string.Empty);
    }

    /// <summary>
    /// Adds a binding only when the command has none, so user remappings survive repeated calls. An
    /// empty key means the command is listed but unbound.
    /// </summary>
    private static void AddKeyCommand(AvailableKeyCommands command, string key, string modifier)
    {
        // Matches on command only, so two commands may end up sharing the same key and modifier.
        KeyToCommand c = _instance.KeyToCommands.FirstOrDefault(x => x.Command == command);
        if (c == null)
        {
            _instance.KeyToCommands.Add(new KeyToCommand() { Command = command, Key = key, Modifier = modifier });
        }
    }

    /// <summary>
    /// Sets up some default keymappings.
    /// </summary>
    private static void CreateDefaultKeymappings()
    {
        if (Instance.KeyToCommands == null)
        {
            Instance.KeyToCommands = new List<KeyToCommand>();
        }

        AddKeyCommand(AvailableKeyCommands.TagEditor, "E", "Control+Alt");
        AddKeyCommand(AvailableKeyCommands.AdvancedTagEditor, "E", "Control+Shift");
        AddKeyCommand(AvailableKeyCommands.DefaultTagEditor, "E", "Control");
        AddKeyCommand(AvailableKeyCommands.PlayNow, "Enter", "Control");
        AddKeyCommand(AvailableKeyCommands.QueueNext, "Enter", "Shift");
        AddKeyCommand(AvailableKeyCommands.QueueLast, "Enter", "Alt");
        AddKeyCommand(AvailableKeyCommands.PlayQueue, "F11", "Control");
        AddKeyCommand(AvailableKeyCommands.NowPlaying, "F12", "Control");
        AddKeyCommand(AvailableKeyCommands.AdvancedSearch, "F3", string.Empty);
        AddKeyCommand(AvailableKeyCommands.LibraryManagement, "L", "Control");
        AddKeyCommand(AvailableKeyCommands.AddToLibrary, "Insert", "Control");
        AddKeyCommand(AvailableKeyCommands.TagToFilename, "R", "Control");
        AddKeyCommand(AvailableKeyCommands.RunScript, "S", "Control+Shift");
        AddKeyCommand(AvailableKeyCommands.AddToPlaylist, "+", "Control");
        AddKeyCommand(AvailableKeyCommands.ToggleEditMode, "F2", "Control");
        AddKeyCommand(AvailableKeyCommands.Properties, "P", "Control");
        AddKeyCommand(AvailableKeyCommands.Options, "O", "Control");
        AddKeyCommand(AvailableKeyCommands.Splitter, "S", "Control+Alt");
        AddKeyCommand(AvailableKeyCommands.Converter, "C", "Control+Alt");

        AddKeyCommand(AvailableKeyCommands.CdRipper, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.UpdateLibrary, string.Empty, string.Empty);

        AddKeyCommand(AvailableKeyCommands.MusicExplorer, "D1", "Control");
        AddKeyCommand(AvailableKeyCommands.ReleasesView, "D2", "Control");
        AddKeyCommand(AvailableKeyCommands.ArtistsView, "D3", "Control");
        AddKeyCommand(AvailableKeyCommands.LabelsView, "D4", "Control");
        AddKeyCommand(AvailableKeyCommands.TracksView, "D5", "Control");
        AddKeyCommand(AvailableKeyCommands.PlaylistsView, "D6", "Control");
        AddKeyCommand(AvailableKeyCommands.GenresView, "D7", "Control");
        AddKeyCommand(AvailableKeyCommands.YearsView, "D8", "Control");
        AddKeyCommand(AvailableKeyCommands.StatisticsView, "D9", "Control");
        AddKeyCommand(AvailableKeyCommands.SearchResults, "D0", "Control");

        AddKeyCommand(AvailableKeyCommands.MyComputerView, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.ToggleNavigationPaneWidth, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.ToggleGraphicPositionBar, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.EditSubtracks, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.AnalyseFiles, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.DownloadAlbumPictures, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.DownloadArtistPictures, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.EqOptions, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.ToggleEq, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.CalculateTrackGain, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.CalculateAlbumGain, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.ExecuteDefaultScript, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.EditArtist, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.QuickTagEditor, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.ChangePicture, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.DownloadPicture, string.Empty, string.Empty);
        AddKeyCommand(AvailableKeyCommands.AddToLastPlaylist, "OemPlus", "Control+Shift");
        AddKeyCommand(AvailableKeyCommands.ExploreInWindowsExplorer, string.Empty, string.Empty);
    }

    /// <summary>
    /// When the list is null it gets nineteen entries weighted 19 down to 1. If no Undefined entry
    /// exists, one is appended and then every entry is renumbered by list position. With the
    /// nineteen defaults that gives Album 20 down to Custom5 2 and Undefined 1, so the hand-written
    /// weights above never survive that path.
    /// </summary>
    private static void EnsureReleaseTypeWeightMapper()
    {
        if (Instance.ReleaseTypeWeightMapper == null)
        {
            _instance.ReleaseTypeWeightMapper = new List<ReleaseTypeWeightMapper>
            {
                new() { ReleaseType = ReleaseTypes.Album, Weight = 19 },
                new() { ReleaseType = ReleaseTypes.Digital, Weight = 18 },
                new() { ReleaseType = ReleaseTypes.EP, Weight = 17 },
                new() { ReleaseType = ReleaseTypes.Maxi, Weight = 16 },
                new() { ReleaseType = ReleaseTypes.Anthology, Weight = 15 },
                new() { ReleaseType = ReleaseTypes.LivePerformance, Weight = 14 },
                new() { ReleaseType = ReleaseTypes.DVD, Weight = 13 },
                new() { ReleaseType = ReleaseTypes.Video, Weight = 12 },
                new() { ReleaseType = ReleaseTypes.Compilation, Weight = 11 },
                new() { ReleaseType = ReleaseTypes.Sampler, Weight = 10 },
                new() { ReleaseType = ReleaseTypes.Soundtrack, Weight = 9 },
                new() { ReleaseType = ReleaseTypes.AudioBook, Weight = 8 },
                new() { ReleaseType = ReleaseTypes.SoundEffects, Weight = 7 },
                new() { ReleaseType = ReleaseTypes.Bootleg, Weight = 6 },
                new() { ReleaseType = ReleaseTypes.Custom1, Weight = 5 },
                new() { ReleaseType = ReleaseTypes.Custom2, Weight = 4 },
                new() { ReleaseType = ReleaseTypes.Custom3, Weight = 3 },
                new() { ReleaseType = ReleaseTypes.Custom4, Weight = 2 },
                new() { ReleaseType = ReleaseTypes.Custom5, Weight = 1 },
            };
        }

        // Also runs for lists loaded from file. Any list lacking Undefined has its user weights
        // replaced by position order.
        if (Instance.ReleaseTypeWeightMapper?.FirstOrDefault(x => x.ReleaseType == ReleaseTypes.Undefined) == null)
        {
            Instance.ReleaseTypeWeightMapper?.Add(new ReleaseTypeWeightMapper()
            {
                ReleaseType = ReleaseTypes.Undefined,
                Weight = 0,
            });

            // Weights run from Count down to 1, so the first list entry ranks highest.
            int topweight = Instance.ReleaseTypeWeightMapper?.Count ?? 0;
            foreach (ReleaseTypeWeightMapper mapper in _instance.ReleaseTypeWeightMapper)
            {
                mapper.Weight = topweight;
                topweight--;
            }
        }
    }

    private static void EnsureCustomNames()
    {
        // Ensure name for user defined fields.
        if (string.IsNullOrEmpty(Instance.CustomFieldName1))
        {
            Instance.CustomFieldName1 = "Custom 1";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName2))
        {
            Instance.CustomFieldName2 = "Custom 2";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName3))
        {
            Instance.CustomFieldName3 = "Custom 3";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName4))
        {
            Instance.CustomFieldName4 = "Custom 4";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName5))
        {
            Instance.CustomFieldName5 = "Custom 5";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName6))
        {
            Instance.CustomFieldName6 = "Custom 6";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName7))
        {
            Instance.CustomFieldName7 = "Custom 7";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName8))
        {
            Instance.CustomFieldName8 = "Custom 8";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName9))
        {
            Instance.CustomFieldName9 = "Custom 9";
        }

        if (string.IsNullOrEmpty(Instance.CustomFieldName10))
        {
            Instance.CustomFieldName10 = "Custom 10";
        }
    }

    /// <summary>
    /// Serializes the live instance, so members marked JsonIgnore (theme, party mode state, custom
    /// field names, etc.) never reach the file. Any failure is swallowed, and callers cannot tell
    /// whether the save happened.
    /// </summary>
    public static void SaveSettings()
    {
        string fileName = TalrofenHelpers.AppSettingsFile;

        try
        {
            string content = JsonSerializer.Serialize(Instance, JsonHelpers.JsonOptions(camelCase: false));
            WriteFileWithRetry(fileName, content);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Makes up to four attempts, sleeping 200, 500 and 1000 ms between them (1.7 s in all). The
    /// exception filter stops catching on the last attempt, so a fourth IOException reaches the
    /// caller. Instance catches it there and falls back to defaults.
    /// </summary>
    private static string ReadFileWithRetry(string path)
    {
        for (int attempt = 0; attempt <= FileRetryDelaysMs.Length; attempt++)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (IOException) when (attempt < FileRetryDelaysMs.Length)
            {
                Thread.Sleep(FileRetryDelaysMs[attempt]);
            }
        }

        return File.ReadAllText(path);
    }

    /// <summary>
    /// Retries with the same schedule as ReadFileWithRetry. An IOException on the fourth attempt
    /// propagates to SaveSettings, which swallows it.
    /// </summary>
    private static void WriteFileWithRetry(string path, string contents)
    {
        for (int attempt = 0; attempt <= FileRetryDelaysMs.Length; attempt++)
        {
            try
            {
                File.WriteAllText(path, contents);
                return;
            }
            catch (IOException) when (attempt < FileRetryDelaysMs.Length)
            {
                Thread.Sleep(FileRetryDelaysMs[attempt]);
            }
        }
    }

    public static string DefaultPlayerLine1
    {
        get
        {
            return "{{artist|Unknown artist}} - {{title|Untitled track}}{[{subtitle}]}{({remix})}";
        }
    }

    public static string DefaultPlayerLine2
    {
        get
        {
            return "{{album|Untitled album}} - {({releaseyear})}";
        }
    }

    public static string DefaultPlayerLine3
    {
        get
        {
            return "{{filetype}} - {{frequency}hz} - {{bitrate}kbps}";
        }
    }

    /// <summary>
    /// Normalizes values on every load. Order matters where one default derives from another:
    /// CrossfadeLength is fixed before StartCrossfadeWhenXSecondsRemains copies it.
    /// </summary>
    private static void EnsureSettingsData()
    {
        if (_instance.DisabledPictureScripts == null)
        {
            _instance.DisabledPictureScripts = [];
        }

        if (string.IsNullOrEmpty(_instance.PartyModePassword))
        {
            _instance.PartyModePassword = "Party";
        }

        // For CD Ripper...
        if (string.IsNullOrEmpty(_instance.CdRipperDefaultFilenameFormat))
        {
            _instance.CdRipperDefaultFilenameFormat = "{{track}}. {{artist}} - {{title}}";
        }

        _instance.DupeFinderReplaceList ??= new()
        {
            { "feat", "ft" },
            { "vs", "vs" },
            { "the", string.Empty }
        };

        // '\0' is the char default for a setting missing from the file.
        if (_instance.MultipleGenreSplitChar == '\0')
        {
            _instance.MultipleGenreSplitChar = ';';
        }

        // The Set flag lets a user-chosen 0 survive later loads. Only a file without the flag gets
        // 2.5.
        if (!_instance.PreloadSongPointSet)
        {
            _instance.PreloadSongPoint = 2.5d;
            _instance.PreloadSongPointSet = true;
        }

        EnsureReleaseTypeTextMapper();

        // A null value means the setting was missing, so it defaults to true. An explicit false
        // from the file is kept.
        _instance.CalculateUserDefinedFields ??= true;

        // Assumes LabelViewTemplate is non-null. DefaultInit always sets it, and a loaded file
        // must contain it.
        if (_instance.LabelViewTemplate.DetailSortField1 == AlbumViewSortFields.None)
        {
            _instance.LabelViewTemplate.DetailSortField1 = AlbumViewSortFields.Album;
        }

        // Values at or below 512x348 are treated as unset and replaced with 1024x768.
        if (_instance.SoniqueViewPortWidth <= 512)
        {
            _instance.SoniqueViewPortWidth = 1024;
        }

        if (_instance.SoniqueViewPortHeight <= 348)
        {
            _instance.SoniqueViewPortHeight = 768;
        }

        // Clamps the interval to at least 16 ms. 0 and negative values become 16.
        if (_instance.SoniqueRenderingTime <= 16)
        {
            _instance.SoniqueRenderingTime = 16;
        }

        // Any FFT size of 8 or less is replaced with 64.
        if (_instance.WinampFft <= 8)
        {
            _instance.WinampFft = 64;
        }

        _instance.ActiveEq ??= new EqItem();

        _instance.DoNotShowAgainValues ??= new Dictionary<string, bool>();

        _instance.UserVariables ??= new Dictionary<string, string>();

        // Null means none: no nav button disabled, no Discogs filter.
        _instance.DisabledNavButtons ??= [];
        _instance.DiscogsFilter ??= [];

        // 0 means unset: alerts show for 5 seconds, and up to 10 pictures are downloaded (as the
        // download windows default it).
        if (_instance.DesktopAlertTime <= 0)
        {
            _instance.DesktopAlertTime = 5;
        }

        if (_instance.MaximumPicturesToDownload <= 0)
        {
            _instance.MaximumPicturesToDownload = 10;
        }

        // Keeps WmpRenderingTime within 1 to 50. Zero or negative becomes 25, and anything above
        // 50 is capped at 50.
        if (_instance.WmpRenderingTime <= 0)
        {
            _instance.WmpRenderingTime = 25;
        }

        if (_instance.WmpRenderingTime > 50)
        {
            _instance.WmpRenderingTime = 50;
        }

        // Joiner...
        if (_instance.SmartPlayStartOffset < 0)
        {
            _instance.SmartPlayStartOffset = 0;
        }

        if (_instance.SmartPlayBreakOffset <= 0)
        {
            _instance.SmartPlayBreakOffset = 60;
        }

        if (_instance.SmartPlayOuttroOffset <= 0)
        {
            _instance.SmartPlayOuttroOffset = 30;
        }

        if (_instance.DirectSoundBuffer <= 0)
        {
            _instance.DirectSoundBuffer = 500;
        }

        // The auto-size measure multiplies the font size by this; 0 (never set) would measure nothing.
        if (_instance.AutoSizeScaling <= 0)
        {
            _instance.AutoSizeScaling = 1d;
        }

        // The theme the main window falls back to (HeliumThemeManager.DefaultThemeFileName), so
        // Options › Visual shows it as chosen.
        if (string.IsNullOrEmpty(_instance.ColorThemeFileName))
        {
            _instance.ColorThemeFileName = "WarmDark.json";
        }

        // The remote API's port (the older settings' constructor gave 3031).
        if (_instance.WebservicePort <= 0)
        {
            _instance.WebservicePort = 3031;
        }

        if (string.IsNullOrEmpty(_instance.CustomAlbumPictureTemplate))
        {
            _instance.CustomAlbumPictureTemplate = "{{albumartist}} - {{album}}";
        }

        if (_instance.TrackViewTemplate == null)
        {
            _instance.TrackViewTemplate = new TrackViewTemplate()
            {
                SortField1 = TrackSortFields.CurrentCd,
                SortField2 = TrackSortFields.CurrentTrack,
                SortField3 = TrackSortFields.Filename,
            };
        }

        if (_instance.TrackViewTemplateAd == null)
        {
            _instance.TrackViewTemplateAd = new TrackViewTemplate()
            {
                SortField1 = TrackSortFields.CurrentCd,
                SortField2 = TrackSortFields.CurrentTrack,
                SortField3 = TrackSortFields.Filename,
            };
        }

        if (_instance.MyComputerViewTemplate == null)
        {
            _instance.MyComputerViewTemplate = new TrackViewTemplate()
            {
                SortField1 = TrackSortFields.Path,
                SortField2 = TrackSortFields.CurrentCd,
                SortField3 = TrackSortFields.CurrentTrack,
            };
        }

        if (_instance.ArtistAlbumViewTemplate == null)
        {
            _instance.ArtistAlbumViewTemplate = new AlbumViewTemplate()
            {
                SortField1 = AlbumViewSortFields.Album,
            };
        }

        // Default lines, if none exists
        if (string.IsNullOrEmpty(_instance.PlayerLine1))
        {
            _instance.PlayerLine1 = DefaultPlayerLine1;
            _instance.PlayerLine2 = DefaultPlayerLine2;
            _instance.PlayerLine3 = DefaultPlayerLine3;
        }

        // A length of 0 or 1 is treated as unset and becomes 5.
        if (_instance.CrossfadeLength <= 1)
        {
            _instance.CrossfadeLength = 5;
        }

        if (_instance.MyComputerQtWidth <= 10)
        {
            _instance.MyComputerQtWidth = 320;
        }

        if (_instance.ContentFilterHeight <= 10)
        {
            _instance.ContentFilterHeight = 140;
        }

        // The cross fade starts when the end of a track is so close as X seconds, default same as cross fade length.
        if (_instance.StartCrossfadeWhenXSecondsRemains <= 0)
        {
            _instance.StartCrossfadeWhenXSecondsRemains = _instance.CrossfadeLength;
        }

        // Init album flip scroll step if first time
        if (_instance.AlbumScrollStep != 40 && _instance.AlbumScrollStep != 64 && _instance.AlbumScrollStep != 128)
        {
            _instance.AlbumScrollStep = 64;
        }

        if (string.IsNullOrEmpty(_instance.AlbumTooltipTemplate))
        {
            var sb = new StringBuilder();
            sb.AppendLine("{{album}}");
            sb.AppendLine("{{albumartist}}");
            sb.AppendLine("{{albumsubtitle}}");
            sb.AppendLine("{{albumversion}}");
            sb.AppendLine("{{label}}");
            sb.AppendLine("{{partofseries}}");
            sb.AppendLine("{{addeddate}}");
            sb.AppendLine("{{releasetype}}");
            sb.AppendLine("{{totaltracks} tracks}");
            sb.AppendLine("{{totalcds} CDs}, { Year: {releaseyear}}");
            sb.AppendLine("{Length: {totallength}} {Rating: {rating_text}}");

            _instance.AlbumTooltipTemplate = sb.ToString();
        }

        if (string.IsNullOrEmpty(_instance.ArtistTooltipTemplate))
        {
            var sb = new StringBuilder();
            sb.AppendLine("{{artist}}");
            sb.AppendLine("{From: {country}}");
            sb.AppendLine("{Borned: {borned}}");
            sb.AppendLine("{Formed: {formed}} {Disbanded; {disbanded}}");
            sb.AppendLine("{{artisturl}}");
            sb.AppendLine("{{totaltracks} tracks}");

            _instance.ArtistTooltipTemplate = sb.ToString();
        }

        // Make sure we have some RSB tabs...
        if (Instance.ActiveRsbTabOrder.Count == 0)
        {
            List<RsbCheckableItem> defOrder = new List<RsbCheckableItem>
            {
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.PlayQueue, Text = "PlayQueue" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.NowPlaying, Text = "NowPlaying" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.Lyrics, Text = "Lyrics" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.Biography, Text = "Biography" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.AlbumReview, Text = "AlbumReview" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.Visuals, Text = "Visuals" },
                new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.AiAssistant, Text = "AiAssistant" },
            };
            Instance.ActiveRsbTabOrder = defOrder;
        }

        // Ensure that we have 10 names for column use...
        if (_instance.MeUserColumnNames == null || _instance.MeUserColumnNames.Count < 10)
        {
            List<string> l = new List<string>
            {
                "User defined 1",
                "User defined 2",
                "User defined 3",
                "User defined 4",
                "User defined 5",
                "User defined 6",
                "User defined 7",
                "User defined 8",
                "User defined 9",
                "User defined 10",
            };

            _instance.MeUserColumnNames = l;
        }

        // 0 means unset and becomes 23. Negative values pass through unchanged.
        if (_instance.CarouselItems == 0)
        {
            _instance.CarouselItems = 23;
        }

        _instance.EnsureLanguagesIndexFile();
        _instance.EnsureToolbarColors();

        //// Ensure Custom colors... (Default ones)
        EnsureColors();

        // Runs after CreateCustomUserColumns has made UserColumn1 to 5, and pads the list with
        // empty templates up to ten entries.
        _instance.EnsureCustomColumns();
    }

    private static bool IsEmptyColor(Color col)
    {
        return col == Color.FromArgb(0, 0, 0, 0);
    }

    /// <summary>
    /// Transparent black is the default(Color) a missing JSON value produces, so it is read as
    /// "unset". A deliberately fully transparent black color would be reset.
    /// </summary>
    private void EnsureToolbarColors()
    {
        // Make sure we have orignal colors set up...
        if (IsEmptyColor(BlueToolbarColor))
        {
            BlueToolbarColor = Color.FromRgb(150, 136, 165);
        }

        if (IsEmptyColor(GreenToolbarColor))
        {
            GreenToolbarColor = Color.FromRgb(83, 61, 168);
        }

        if (IsEmptyColor(RedToolbarColor))
        {
            RedToolbarColor = Color.FromRgb(157, 50, 50);
        }

        if (IsEmptyColor(PinkToolbarColor))
        {
            PinkToolbarColor = Color.FromRgb(96, 74, 123);
        }

        if (IsEmptyColor(YellowToolbarColor))
        {
            YellowToolbarColor = Color.FromRgb(125, 77, 152);
        }

        if (IsEmptyColor(GreyToolbarColor))
        {
            GreyToolbarColor = Color.FromRgb(153, 153, 153);
        }

        if (IsEmptyColor(AquaToolbarColor))
        {
            AquaToolbarColor = Color.FromRgb(61, 141, 168);
        }

        // Make dark and light versions
        float fact = .7f;
        if (IsEmptyColor(DarkBlueToolbarColor))
        {
            DarkBlueToolbarColor = Color.FromRgb((byte)(150 * fact), (byte)(136 * fact), (byte)(165 * fact));
        }

        if (IsEmptyColor(DarkGreenToolbarColor))
        {
            DarkGreenToolbarColor = Color.FromRgb((byte)(83 * fact), (byte)(61 * fact), (byte)(168 * fact));
        }

        if (IsEmptyColor(DarkRedToolbarColor))
        {
            DarkRedToolbarColor = Color.FromRgb((byte)(157 * fact), (byte)(50 * fact), (byte)(50 * fact));
        }

        if (IsEmptyColor(DarkPinkToolbarColor))
        {
            DarkPinkToolbarColor = Color.FromRgb((byte)(96 * fact), (byte)(74 * fact), (byte)(123 * fact));
        }

        if (IsEmptyColor(DarkYellowToolbarColor))
        {
            DarkYellowToolbarColor = Color.FromRgb((byte)(125 * fact), (byte)(77 * fact), (byte)(152 * fact));
        }

        if (IsEmptyColor(DarkGreyToolbarColor))
        {
            DarkGreyToolbarColor = Color.FromRgb((byte)(153 * fact), (byte)(153 * fact), (byte)(153 * fact));
        }

        if (IsEmptyColor(DarkAquaToolbarColor))
        {
            DarkAquaToolbarColor = Color.FromRgb((byte)(61 * fact), (byte)(141 * fact), (byte)(168 * fact));
        }

        // Light variants scale by 1.2. The largest base channel, 168, gives 201, so the byte cast
        // cannot wrap. Any base channel above 212 would overflow.
        fact = 1.2f;

        if (IsEmptyColor(LightBlueToolbarColor))
        {
            LightBlueToolbarColor = Color.FromRgb((byte)(150 * fact), (byte)(136 * fact), (byte)(165 * fact));
        }

        if (IsEmptyColor(LightGreenToolbarColor))
        {
            LightGreenToolbarColor = Color.FromRgb((byte)(83 * fact), (byte)(61 * fact), (byte)(168 * fact));
        }

        if (IsEmptyColor(LightRedToolbarColor))
        {
            LightRedToolbarColor = Color.FromRgb((byte)(157 * fact), (byte)(50 * fact), (byte)(50 * fact));
        }

        if (IsEmptyColor(LightPinkToolbarColor))
        {
            LightPinkToolbarColor = Color.FromRgb((byte)(96 * fact), (byte)(74 * fact), (byte)(123 * fact));
        }

        if (IsEmptyColor(LightYellowToolbarColor))
        {
            LightYellowToolbarColor = Color.FromRgb((byte)(125 * fact), (byte)(77 * fact), (byte)(152 * fact));
        }

        if (IsEmptyColor(LightGreyToolbarColor))
        {
            LightGreyToolbarColor = Color.FromRgb((byte)(153 * fact), (byte)(153 * fact), (byte)(153 * fact));
        }

        if (IsEmptyColor(LightAquaToolbarColor))
        {
            LightAquaToolbarColor = Color.FromRgb((byte)(61 * fact), (byte)(141 * fact), (byte)(168 * fact));
        }
    }

    /// <summary>
    /// Writing the language index is best-effort. An empty ActiveLanguageFile is still defaulted,
    /// whether or not the write succeeded.
    /// </summary>
    private void EnsureLanguagesIndexFile()
    {
        if (!File.Exists(TalrofenHelpers.LanguageIndexFile))
        {
            AvailableLanguages lang = new AvailableLanguages();
            lang.DefaultPopulate();

            string content = JsonSerializer.Serialize(lang);

            try
            {
                File.WriteAllText(TalrofenHelpers.LanguageIndexFile, content);
            }
            catch
            {
                // Language index bootstrap is best-effort
            }
        }

        if (string.IsNullOrEmpty(this.ActiveLanguageFile))
        {
            this.ActiveLanguageFile = "Translation.resx";
        }
    }

    /// <summary>
    /// Fills gaps in a file written by an older build. Each step only touches a null, zero or
    /// missing value, so running it again changes nothing.
    /// </summary>
    private static void UpgradeSettingsReadFromFile()
    {
        // Enable to old mode mode from DB default
        if (!_instance.DefaultForCompatibleModeSet)
        {
            _instance.DefaultForCompatibleModeSet = true;
            _instance.SaveInCompatibleID3v2Mode = true;
        }

        // After upgradring from .tt version...
        _instance.WindowStates ??= [];
        _instance.BoolProps ??= [];
        _instance.IntProps ??= [];
        _instance.StringProps ??= [];
        _instance.AiProtectedApiKeys ??= [];

        if (_instance.ActiveRsbTabOrder != null && _instance.ActiveRsbTabOrder.Count > 0)
        {
            var tabs = _instance.ActiveRsbTabOrder;
            // Appends the AI tab to existing custom orders without reordering the user's tabs.
            if (tabs.All(t => t.Tag != RsbTabTypes.AiAssistant))
                tabs.Add(new RsbCheckableItem { IsEnabled = true, Tag = RsbTabTypes.AiAssistant, Text = "AiAssistant" });
        }

        _instance.BackgroundOpacity ??= 0.4d;
        _instance.BackgroundOpacityArtists ??= 0.4d;
        _instance.CustomReleaseType1 ??= "Demo";
        _instance.CustomReleaseType2 ??= "Podcast";
        _instance.CustomReleaseType3 ??= "Projects";
        _instance.CustomReleaseType4 ??= "Mashup";
        _instance.CustomReleaseType5 ??= "Custom 5";

        // Tag editors
        if (_instance.TagEditorLyricsHeight <= 0)
        {
            _instance.TagEditorLyricsHeight = 256;
        }

        if (_instance.TagEditorBioHeight <= 0)
        {
            _instance.TagEditorBioHeight = 256;
        }

        if (_instance.TagEditorPicturesHeight <= 0)
        {
            _instance.TagEditorPicturesHeight = 340;
        }

        if (_instance.TagEditorCommentsHeight <= 0)
        {
            _instance.TagEditorCommentsHeight = 256;
        }

        if (_instance.TagEditorTxxxHeight <= 0)
        {
            _instance.TagEditorTxxxHeight = 256;
        }

        if (_instance.AlbumViewLsbWidth <= 0)
        {
            _instance.AlbumViewLsbWidth = 320;
        }

        if (_instance.ArtistViewLsbWidth <= 0)
        {
            _instance.ArtistViewLsbWidth = 320;
        }

        // Enforces a minimum of 30, so any smaller stored interval becomes 30.
        if (_instance.PlayCounterUpdateInterval <= 30)
        {
            _instance.PlayCounterUpdateInterval = 30;
        }

        if (_instance.SortOrderWords == null)
        {
            _instance.SortOrderWords = "The,DJ,MC,El,La,Los,Las,Le,Les";
        }

        // A null value marks a file predating this setting. The save happens immediately, while
        // still inside the Instance lock.
        if (_instance.PlayerVolumeSet == null)
        {
            _instance.PlayerVolumeSet = true;
            _instance.PlayerVolume = 127;
            SaveSettings();
        }

        // 192 is applied once. After that, the flag keeps a user-set LastVolume, including 0.
        if (!_instance.VolumeHasBeenSet)
        {
            _instance.VolumeHasBeenSet = true;
            _instance.LastVolume = 192; ////0xc0;
        }

        EnsureCustomNames();
        EnsureFolders();
        EnsureReleaseTypeWeightMapper();

        if (_instance.RsbWidth <= 0)
        {
            _instance.RsbWidth = 256;
        }

        if (_instance.TheatreModeRdbWidth <= 0)
        {
            _instance.TheatreModeRdbWidth = 300;
        }

        CreateDefaultKeymappings();

        // Create custom user columns
        CreateCustomUserColumns();
    }

    /// <summary>
    /// Clears music explorer node data.
    /// </summary>
    public static void ClearMusicExplorerNodeData()
    {
        NewMusicExplorerSettings.ClearMusicExplorerStateData();
        _instance.LastMusicExplorerPath = string.Empty;
    }

    /// <summary>
    /// SaveInUnicode is the inverse of SaveId3V2InUtf8. The compatible-mode flag is copied from the
    /// singleton when it exists, not from this object.
    /// </summary>
    public Id3V2TagModes Id3V2TagModes
    {
        get
        {
            var mode = new Id3V2TagModes()
            {
                CompatibleMode = true,
                SaveId3V24 = !SaveAsId3v23,
            };
            // Leaving SaveId3V2InUtf8 at its default of false means Unicode saving.
            mode.SaveInUnicode = !SaveId3V2InUtf8;

            if (_instance != null)
            {
                mode.SaveInCompatibleID3v2Mode = _instance.SaveInCompatibleID3v2Mode;
            }

            return mode;
        }
    }
}
