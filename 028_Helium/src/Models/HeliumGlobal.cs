/*
 * Holds the application's settings as one lazily created shared object that is stored as indented
 * JSON in the settings file. On first access, Instance either builds defaults (DefaultInit, then
 * folder checks, then an immediate save) or deserializes the file. On that load path it re-reads
 * the separate database connection file and repairs missing or out-of-range values, and both paths
 * then end in a shared pass of defaults and clamps. Properties marked JsonIgnore are not stored;
 * they are re-derived or re-defaulted on each run. The same object serves the several settings
 * interfaces it implements, and it also loads and saves the artist-extraction word lists in their
 * own JSON files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats;
using BrateRix.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces;
using ZalreLia.Abstractions.Interfaces;
using Helium.Models.Classes;
using Helium.Models.Helpers;
using Helium.Models.Interfaces;
using Newtonsoft.Json;
using Helium.Abstractions.Types;
using System.Reflection;
using Helium.Core.Utils;
using ZalreLia.Abstractions.Models;
using Helium.App.Models.Types;
using NLog;
using Helium.App.Models.Classes;
using Helium.App.Models.Attributes;
using Helium.Utils;
using Helium.SharedResources;
using Helium.App.Models.Templates;
using ZalreLia.ICTags;
using Helium.App.Models.Types.TagListFilter;
using ZalreLia.Abstractions.Id3V2;

namespace Helium.Models
{
    /// <summary>
    /// A single object backs all the listed settings interfaces. Every public readable member
    /// without JsonIgnore becomes a key in the settings file. Adding a property therefore adds a
    /// key. Renaming one means the saved value is not matched on the next load, and the property
    /// starts at its default.
    /// </summary>
    public class HeliumGlobal : IIMTagSettings, IConnectionData, IPluginEngineSettings, IExtractArtistSettings, IGeneralSettings, IWebServiceSettings, ICustomFieldMapper, IExtendedLogging, IApplicationPaths
    {
        /// <summary>
        /// Cached by CurrentUser on first read. The ActiveUserId getter afterwards keeps its UserId
        /// in step with the user found at ActiveUserIndex.
        /// </summary>
        private Helium.Abstractions.Interfaces.ICurrentUser _currentUser;

        #region Ctor / fields

        /// <summary>
        /// Backing store for the shared settings object. It stays null until the Instance getter
        /// first runs. EnsureImageCacheFolder, ensureFolders, ClearMusicExplorerNodeData and
        /// Id3V2TagModes read this field directly instead of going through Instance.
        /// </summary>
        [JsonIgnore]
        private static HeliumGlobal instance;

        /// <summary>
        /// Public field, so the JSON serializer saves it along with the properties.
        /// ensureReleaseTypeMapper fills it so that types earlier in the list carry higher weights.
        /// </summary>
        public List<ReleaseTypeWeightMapper> ReleaseTypeWeightMapper;
        private bool _eqActive;

        /// <summary>
        /// JsonConvert also calls this constructor while deserializing the settings file, so its
        /// side effects run on every load. The values set here are only starting points that stored
        /// JSON values overwrite.
        /// </summary>
        public HeliumGlobal()
        {
            // Access is the fallback database type when the connection file is missing or cannot
            // be read; loadDatabaseSettings replaces it when the file loads.
            DatabaseType = DatabaseTypes.Access;
            DateTime dti = DateTime.Now;
            // Builds a per-run log name: the lower-cased application name first (argument 6), then
            // year, month, day, hour, minute and second, zero-padded to 4 and 2 digits. A month of
            // 3, for example, becomes "03".
            LogFilename = string.Format("{6}-{0:0000}-{1:00}-{2:00}-{3:00}-{4:00}-{5:00}.txt", dti.Year, dti.Month, dti.Day, dti.Hour, dti.Minute, dti.Second, SharedResources.HeliumSharedConstants.Application.Name.ToLower());

            // A missing connection file is handled inside loadDatabaseSettings. This catch
            // additionally swallows read or parse errors, leaving the Access default and empty
            // connection fields.
            try
            {
                loadDatabaseSettings();
            }
            catch (Exception)
            {
            }
            // Both explorer settings objects are initialized whenever a HeliumGlobal is built,
            // including the build done by the JSON deserializer.
            MusicExplorerSettings.Instance.Initiallize();
            NewMusicExplorerSettings.Instance.Initialize();
            // Set after the connection settings are applied. A port saved in the settings file
            // overwrites it during deserialization.
            WebservicePort = 3031;
        }
        #endregion

        #region Public static

        /// <summary>
        /// Instance must have been read at least once before this is called, because the static
        /// field is read outside the try block. Inside the try, a failure to create the configured
        /// folder leads to creating the common cache folder instead. ImageCacheFolder keeps its
        /// value either way. Any error from the second attempt is swallowed by the outer catch, so
        /// the method returns normally whether or not a folder now exists.
        /// </summary>
        public static void EnsureImageCacheFolder()
        {
            string cacheFolder = instance.ImageCacheFolder;
            try
            {

                if (!Directory.Exists(cacheFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(cacheFolder);
                    }
                    catch
                    {
                        cacheFolder = CommonFolderHelpers.GetCacheFolder();
                        Directory.CreateDirectory(cacheFolder);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Called from both branches of the Instance getter, after instance is assigned. It fills
        /// an empty ImageCacheFolder, sets TempPath, and makes sure the album, artist, label and
        /// scripts folders exist.
        /// </summary>
        private static void ensureFolders()
        {
            string cacheFolder = CommonFolderHelpers.GetCacheFolder();
            // Only an empty or null ImageCacheFolder is replaced. A folder path loaded from the
            // settings file is left as it is.
            if (string.IsNullOrEmpty(instance.ImageCacheFolder))
            {
                try
                {
                    if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
                }
                catch
                {
                    cacheFolder = CommonFolderHelpers.GetCacheFolder();
                    Directory.CreateDirectory(cacheFolder);
                }
                // Stored even if creating the folder failed in both attempts. Such a failure
                // escapes as an exception, though, so this line only runs when one attempt did not
                // throw.
                instance.ImageCacheFolder = cacheFolder;
            }


            // TempPath must be set here before any SaveSettings. Its getter passes the stored path
            // to Directory.CreateDirectory, which throws on null. That would make serialization
            // fail, and SaveSettings would then write nothing.
            string tf = CommonFolderHelpers.GetTempFolder();
            if (!Directory.Exists(tf)) Directory.CreateDirectory(tf);
            instance.TempPath = FileSystemHelper.IncludeTrailingBackslash(tf);
            // Each configured picture folder is created if missing. A null path also ends in the
            // catch, because Directory.Exists(null) returns false and CreateDirectory(null)
            // throws. In that case a folder under the application root is created instead, and the
            // stored setting is not changed.
            cacheFolder = instance.AlbumImageFolder;
            try
            {
                if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            }
            catch
            {
                cacheFolder = Path.Combine(TalrofenHelpers.AppRootFolder, "pics\\Album Pictures\\");
                if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            }
            cacheFolder = instance.ArtistImageFolder;
            try
            {
                if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            }
            catch
            {
                cacheFolder = Path.Combine(TalrofenHelpers.AppRootFolder, "pics\\Artist Pictures\\");
                if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            }
            cacheFolder = instance.LabelImageFolder;
            try
            {
                if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            }
            catch
            {
                cacheFolder = Path.Combine(TalrofenHelpers.AppRootFolder, "pics\\Label Pictures\\");
                if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            }
            // The scripts folder has no fallback. A failure to create it is swallowed, and startup
            // continues.
            cacheFolder = TalrofenHelpers.AppScriptsFolder;
            try
            {
                if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Runs only when no settings file exists. It replaces the static field with a fresh
        /// object. Every later Instance reference in this method returns that object directly,
        /// because the field is no longer null, so no recursion back into the loader occurs.
        /// </summary>
        private static void DefaultInit()
        {
            instance = new HeliumGlobal();
            Instance.UseWASAPI = true;
            // -1 is outside any valid list index, so no play-queue entry or track starts out as
            // active.
            Instance.ActivePlayQueueIndex = -1;
            Instance.ActiveTrackId = -1;
            Instance.UntitledAlbum = "Untitled Album";

            Instance.ShowAlerts = true;
            Instance.ShowAlertsOnlyWhenHeliumIsNotActive = false;
            // The three picture folders are created eagerly under the application root. Unlike
            // ensureFolders, these calls have no try block.
            string cacheFolder = Path.Combine(TalrofenHelpers.AppRootFolder, "pics\\Album Pictures\\");
            if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            instance.AlbumImageFolder = cacheFolder;
            cacheFolder = Path.Combine(TalrofenHelpers.AppRootFolder, "pics\\Artist Pictures\\");
            if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            instance.ArtistImageFolder = cacheFolder;
            cacheFolder = Path.Combine(TalrofenHelpers.AppRootFolder, "pics\\Label Pictures\\");
            if (!Directory.Exists(cacheFolder)) Directory.CreateDirectory(cacheFolder);
            instance.LabelImageFolder = cacheFolder;
            instance.OverwriteAlbumImages = true;
            instance.OverwriteArtistImages = true;
            instance.OverwriteLabelImages = true;

            // -1 starts with no user id forced for ratings.
            instance.ForceRatingUserId = -1;
            instance.WmaArtistSeparator = " & ";
            instance.PadTrackNumbersWithZeros = true;
            instance.UpdateFileTimeOnSave = true;
            instance.SaveTaggingTime = true;
            Instance.CdRipperAlbumPane = true;

            // The album view and the artist's album view start with identical settings but get
            // separate template objects. Editing one in the UI therefore does not change the
            // other.
            instance.AlbumViewTemplate = new AlbumViewTemplate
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

            instance.ArtistAlbumViewTemplate = new AlbumViewTemplate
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
            // Artists are sorted by name, then by total tracks, with no grouping. The eight visual
            // fields choose what each artist tile shows.
            instance.ArtistViewTemplate = new ArtistViewTemplate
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
            // Labels sorted by name with seven visual fields; DetailSortField1 is not set here and
            // is filled in by the shared pass in Instance.
            instance.LabelViewTemplate = new LabelViewTemplate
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
            instance.AddPicturesFromTags = true;
            instance.UpdateLibraryRemoveUnavailable = true;

            // Mid-range volume; PlayerVolumeSet marks that a volume has been chosen, which the
            // load path checks to seed the same value once.
            instance.PlayerVolume = 127;
            instance.PlayerVolumeSet = true;
            instance.OverrideReadOnlyAttributeOnSave = true;
            instance.SaveId3V1Tags = true;
            // Starts empty so window layouts can be stored by key without a null check; the load
            // path recreates it when the file has none.
            instance.WindowStates = new Dictionary<string, WindowStateHolder>();
            // Placeholders in double braces are filled from tag fields, so the default names a
            // custom album picture "album artist - album".
            instance.CustomAlbumPictureTemplate = "{{albumartist}} - {{album}}";
            // These five names are JsonIgnore and are never saved; the load path assigns the same
            // defaults, so the values here and there must be kept equal.
            Instance.CustomReleaseType1 = "Demo";
            Instance.CustomReleaseType2 = "Podcast";
            Instance.CustomReleaseType3 = "Projects";
            Instance.CustomReleaseType4 = "Mashup";
            Instance.CustomReleaseType5 = "Custom 5";
            Instance.ActiveLanguage = "en-US";

            // Editor pane heights in pixels; the load path restores the same numbers for any value
            // of zero or below.
            Instance.TagEditorLyricsHeight = 256;
            Instance.TagEditorBioHeight = 256;
            Instance.TagEditorPicturesHeight = 340;
            Instance.TagEditorCommentsHeight = 256;
            Instance.TagEditorTxxxHeight = 256;

            // Null leaves the choice of WASAPI output device open.
            Instance.WasapiPlaybackDevice = null;
            // Comma-separated leading words that sort-order handling works with; the load path
            // restores this list when it is null.
            Instance.SortOrderWords = "The,DJ,MC,El,La,Los,Las,Le,Les";
            // These run after instance is set because each reads and writes through Instance.
            ensureCustomNames();
            ensureReleaseTypeMapper();

            Instance.BackgroundOpacity = 0.4;
            Instance.BackgroundOpacityArtists = 0.4;
            Instance.SaveInCompatibleID3v2Mode = true;

            // The same two methods run on the load path; both only add missing entries, so
            // repeating them is harmless.
            createDefaultKeymappings();
            createCustomUserColumns();
        }

        /// <summary>
        /// An entry is matched by Key only. An existing column keeps its display name and template
        /// even when they differ from the arguments, so user edits survive. CustomTrackListColumns
        /// must be non-null before this is called.
        /// </summary>
        private static void addCustomCommand(string key, string displayName, string template)
        {
            var exists = instance.CustomTrackListColumns.FirstOrDefault(x => x.Key == key);
            if (exists == null)
            {
                instance.CustomTrackListColumns.Add(new CustomTracklistColumn
                {
                    Key = key,
                    DisplayName = displayName,
                    Template = template,
                });
            }
        }

        /// <summary>
        /// Creates the list when absent, then adds the five user columns. Only the first has a
        /// template: title, then subtitle in parentheses, then remix in brackets. Each
        /// single-braced part is probably dropped when its field is empty.
        /// </summary>
        private static void createCustomUserColumns()
        {
            if (Instance.CustomTrackListColumns == null) Instance.CustomTrackListColumns = new List<CustomTracklistColumn>();
            addCustomCommand("UserColumn1", "User column 1", "{{title}}{ ({subtitle})}{ [{remix}]}");
            addCustomCommand("UserColumn2", "User column 2", string.Empty);
            addCustomCommand("UserColumn3", "User column 3", string.Empty);
            addCustomCommand("UserColumn4", "User column 4", string.Empty);
            addCustomCommand("UserColumn5", "User column 5", string.Empty);
        }


        /// <summary>
        /// Entries are matched by command, not by key. A saved mapping for a command is left alone,
        /// and only commands missing from the list get the default key and modifier. KeyToCommands
        /// must be non-null first.
        /// </summary>
        private static void addKeyCommand(AvailableKeyCommands command, string key, string modifier)
        {
            var exists = instance.KeyToCommands.FirstOrDefault(x => x.Command == command);
            if (exists == null)
            {
                instance.KeyToCommands.Add(new KeyToCommand
                {
                    Command = command,
                    Key = key,
                    Modifier = modifier,
                });
            }
        }

        /// <summary>
        /// Default shortcuts. Modifiers are plus-joined names, and an empty key and modifier pair
        /// stores the command with no shortcut. Because of addKeyCommand's check, commands added
        /// here later reach existing settings files without overwriting any mappings the user
        /// changed.
        /// </summary>
        private static void createDefaultKeymappings()
        {
            if (Instance.KeyToCommands == null) Instance.KeyToCommands = new List<KeyToCommand>();
            addKeyCommand(AvailableKeyCommands.TagEditor, "E", "Control+Alt");
            addKeyCommand(AvailableKeyCommands.AdvancedTagEditor, "E", "Control+Shift");
            addKeyCommand(AvailableKeyCommands.DefaultTagEditor, "E", "Control");
            addKeyCommand(AvailableKeyCommands.PlayNow, "Enter", "Control");
            addKeyCommand(AvailableKeyCommands.QueueNext, "Enter", "Shift");
            addKeyCommand(AvailableKeyCommands.QueueLast, "Enter", "Alt");
            addKeyCommand(AvailableKeyCommands.PlayQueue, "F11", "Control");
            addKeyCommand(AvailableKeyCommands.NowPlaying, "F12", "Control");
            addKeyCommand(AvailableKeyCommands.AdvancedSearch, "F3", string.Empty);
            addKeyCommand(AvailableKeyCommands.LibraryManagement, "D", "Control");
            addKeyCommand(AvailableKeyCommands.AddToLibrary, "Insert", "Control");
            addKeyCommand(AvailableKeyCommands.TagToFilename, "R", "Control");
            addKeyCommand(AvailableKeyCommands.RunScript, "S", "Control+Shift");
            addKeyCommand(AvailableKeyCommands.AddToPlaylist, "+", "Control");
            addKeyCommand(AvailableKeyCommands.ToggleEditMode, "F2", "Control");
            addKeyCommand(AvailableKeyCommands.Properties, "P", "Control");
            addKeyCommand(AvailableKeyCommands.Options, "O", "Control");
            addKeyCommand(AvailableKeyCommands.Splitter, "S", "Control+Alt");
            addKeyCommand(AvailableKeyCommands.Converter, "C", "Control+Alt");
            addKeyCommand(AvailableKeyCommands.CdRipper, "", "");
            addKeyCommand(AvailableKeyCommands.UpdateLibrary, "", "");
            addKeyCommand(AvailableKeyCommands.MusicExplorer, "D1", "Control");
            addKeyCommand(AvailableKeyCommands.ReleasesView, "D2", "Control");
            addKeyCommand(AvailableKeyCommands.ArtistsView, "D3", "Control");
            addKeyCommand(AvailableKeyCommands.LabelsView, "D4", "Control");
            addKeyCommand(AvailableKeyCommands.TracksView, "D5", "Control");
            addKeyCommand(AvailableKeyCommands.PlaylistsView, "D6", "Control");
            addKeyCommand(AvailableKeyCommands.GenresView, "D7", "Control");
            addKeyCommand(AvailableKeyCommands.YearsView, "D8", "Control");
            addKeyCommand(AvailableKeyCommands.StatisticsView, "D9", "Control");
            addKeyCommand(AvailableKeyCommands.SearchResults, "D0", "Control");
            addKeyCommand(AvailableKeyCommands.MyComputerView, "", "");
            addKeyCommand(AvailableKeyCommands.ToggleNavigationPaneWidth, "", "");
            addKeyCommand(AvailableKeyCommands.ToggleGraphicPositionBar, "", "");
            addKeyCommand(AvailableKeyCommands.EditSubtracks, "", "");
            addKeyCommand(AvailableKeyCommands.AnalyseFiles, "", "");
            addKeyCommand(AvailableKeyCommands.DownloadAlbumPictures, "", "");
            addKeyCommand(AvailableKeyCommands.DownloadArtistPictures, "", "");
            addKeyCommand(AvailableKeyCommands.EqOptions, "", "");
            addKeyCommand(AvailableKeyCommands.ToggleEq, "", "");
            addKeyCommand(AvailableKeyCommands.CalculateTrackGain, "", "");
            addKeyCommand(AvailableKeyCommands.CalculateAlbumGain, "", "");
            addKeyCommand(AvailableKeyCommands.ExecuteDefaultScript, "", "");
            addKeyCommand(AvailableKeyCommands.EditArtist, "", "");
            addKeyCommand(AvailableKeyCommands.QuickTagEditor, "", "");
            addKeyCommand(AvailableKeyCommands.ChangePicture, "", "");
            addKeyCommand(AvailableKeyCommands.DownloadPicture, "", "");
        }



        /// <summary>
        /// Builds the default weight table only when none was loaded. The nineteen release types
        /// get weights 19 down to 1 in list order.
        /// </summary>
        private static void ensureReleaseTypeMapper()
        {
            if (Instance.ReleaseTypeWeightMapper == null)
            {
                instance.ReleaseTypeWeightMapper = new List<ReleaseTypeWeightMapper>
                {
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Album, Weight = 19},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Digital, Weight = 18},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.EP, Weight = 17},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Maxi, Weight = 16},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Anthology, Weight = 15},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.LivePerformance, Weight = 14},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.DVD, Weight = 13},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Video, Weight = 12},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Compilation, Weight = 11},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Sampler, Weight = 10},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Soundtrack, Weight = 9},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.AudioBook, Weight = 8},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.SoundEffects, Weight = 7},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.Bootleg, Weight = 6},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.CustomReleaseType1, Weight = 5},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.CustomReleaseType2, Weight = 4},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.CustomReleaseType3, Weight = 3},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.CustomReleaseType4, Weight = 2},
                    new ReleaseTypeWeightMapper{ReleaseType = ReleaseTypes.CustomReleaseType5, Weight = 1},
                };
            }

            // A list without an Undefined entry gets one appended, and then every entry is
            // renumbered by position. On a first run that is 20 entries, so Album gets 20, Digital
            // 19, and so on down to CustomReleaseType5 with 2 and Undefined with 1. A loaded list
            // that already contains Undefined keeps its stored weights untouched.
            var exs = Instance.ReleaseTypeWeightMapper.FirstOrDefault(x => x.ReleaseType == ReleaseTypes.Undefined);
            if (exs == null)
            {
                Instance.ReleaseTypeWeightMapper.Add(new ReleaseTypeWeightMapper { ReleaseType = ReleaseTypes.Undefined, Weight = 0 });
                // The count is taken after the append, so the first entry gets the highest weight
                // and each later one gets one less.
                int w = Instance.ReleaseTypeWeightMapper.Count;
                foreach (var item in instance.ReleaseTypeWeightMapper)
                {
                    item.Weight = w;
                    w--;
                }
            }

        }
        /// <summary>
        /// The ten field names are JsonIgnore and so are empty after every load. This method gives
        /// each empty one its numbered default, for example "Custom 3", on both startup paths.
        /// </summary>
        private static void ensureCustomNames()
        {
            if (string.IsNullOrEmpty(Instance.CustomFieldName1)) Instance.CustomFieldName1 = "Custom 1";
            if (string.IsNullOrEmpty(Instance.CustomFieldName2)) Instance.CustomFieldName2 = "Custom 2";
            if (string.IsNullOrEmpty(Instance.CustomFieldName3)) Instance.CustomFieldName3 = "Custom 3";
            if (string.IsNullOrEmpty(Instance.CustomFieldName4)) Instance.CustomFieldName4 = "Custom 4";
            if (string.IsNullOrEmpty(Instance.CustomFieldName5)) Instance.CustomFieldName5 = "Custom 5";
            if (string.IsNullOrEmpty(Instance.CustomFieldName6)) Instance.CustomFieldName6 = "Custom 6";
            if (string.IsNullOrEmpty(Instance.CustomFieldName7)) Instance.CustomFieldName7 = "Custom 7";
            if (string.IsNullOrEmpty(Instance.CustomFieldName8)) Instance.CustomFieldName8 = "Custom 8";
            if (string.IsNullOrEmpty(Instance.CustomFieldName9)) Instance.CustomFieldName9 = "Custom 9";
            if (string.IsNullOrEmpty(Instance.CustomFieldName10)) Instance.CustomFieldName10 = "Custom 10";
        }

        /// <summary>
        /// Writes the whole shared object, minus JsonIgnore members, as indented JSON, replacing
        /// the settings file. Any serialization or write error is swallowed, and the file on disk
        /// is then left unchanged.
        /// </summary>
        public static void SaveSettings()
        {
            string file = TalrofenHelpers.AppSettingsFile;

            try
            {
                string serializedInstance = JsonConvert.SerializeObject(Instance, Formatting.Indented);
                File.WriteAllText(file, serializedInstance);
                // MusicExplorerSettings is saved only when SaveMusicExplorerSettings is true. That
                // flag is JsonIgnore, so it is false on every new run until code sets it.
                if (Instance.SaveMusicExplorerSettings) MusicExplorerSettings.Instance.SaveSettings();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Lazy accessor and loader. Code inside reads Instance freely once the static field is
        /// assigned, because the getter then just returns that field.
        /// </summary>
        public static HeliumGlobal Instance
        {
            get
            {
                if (instance == null)
                {
                    string loadFile = TalrofenHelpers.AppSettingsFile;

                    // No settings file: defaults first, then the folder pass, which also sets
                    // TempPath, then an immediate save so the next start takes the load branch.
                    if (!File.Exists(loadFile))
                    {
                        DefaultInit();
                        ensureFolders();
                        SaveSettings();
                    }
                    else
                    {
                        string serializedInstance = File.ReadAllText(loadFile);
                        // Deserializing calls the public constructor and then overwrites its
                        // fields with stored values. Members missing from an older file keep the
                        // constructor or type defaults that the checks below repair.
                        instance = JsonConvert.DeserializeObject<HeliumGlobal>(serializedInstance);
                        // Runs again after deserialization, so the separate connection file
                        // overrides any connection values stored in the main settings file. Unlike
                        // the constructor call, this one is not wrapped in a try.
                        instance.loadDatabaseSettings();
                        // One-time switch: the first load of a file without this flag forces
                        // compatible ID3v2 mode on and records that it did. A later user choice is
                        // then kept on subsequent loads.
                        if (!instance.DefaultForCompatibleModeSet)
                        {
                            instance.DefaultForCompatibleModeSet = true;
                            instance.SaveInCompatibleID3v2Mode = true;
                        }
                        // Older files may lack these entries. Null window states and unset
                        // opacities get the same defaults DefaultInit uses.
                        if (instance.WindowStates == null) instance.WindowStates = new Dictionary<string, WindowStateHolder>();
                        if (!instance.BackgroundOpacity.HasValue) instance.BackgroundOpacity = 0.4;
                        if (!instance.BackgroundOpacityArtists.HasValue) instance.BackgroundOpacityArtists = 0.4;
                        // The custom release type names are JsonIgnore, so they are null after
                        // every deserialization and these defaults apply on each load.
                        if (Instance.CustomReleaseType1 == null) Instance.CustomReleaseType1 = "Demo";
                        if (Instance.CustomReleaseType2 == null) Instance.CustomReleaseType2 = "Podcast";
                        if (Instance.CustomReleaseType3 == null) Instance.CustomReleaseType3 = "Projects";
                        if (Instance.CustomReleaseType4 == null) Instance.CustomReleaseType4 = "Mashup";
                        if (Instance.CustomReleaseType5 == null) Instance.CustomReleaseType5 = "Custom 5";
                        if (Instance.ActiveLanguage == null) Instance.ActiveLanguage = "en-US";
                        // Zero or negative heights and widths, as left by a file without them, are
                        // reset to their defaults; positive stored values are kept.
                        if (Instance.TagEditorLyricsHeight <= 0) Instance.TagEditorLyricsHeight = 256;
                        if (Instance.TagEditorBioHeight <= 0) Instance.TagEditorBioHeight = 256;
                        if (Instance.TagEditorPicturesHeight <= 0) Instance.TagEditorPicturesHeight = 340;
                        if (Instance.TagEditorCommentsHeight <= 0) Instance.TagEditorCommentsHeight = 256;
                        if (Instance.TagEditorTxxxHeight <= 0) Instance.TagEditorTxxxHeight = 256;
                        if (Instance.AlbumViewLsbWidth <= 0) Instance.AlbumViewLsbWidth = 320;
                        if (Instance.ArtistViewLsbWidth <= 0) Instance.ArtistViewLsbWidth = 320;
                        // Sets a floor of 30. A stored 10 or 30 becomes 30, while 45 is kept.
                        if (Instance.PlayCounterUpdateInterval <= 30) Instance.PlayCounterUpdateInterval = 30;
                        if (Instance.SortOrderWords == null) Instance.SortOrderWords = "The,DJ,MC,El,La,Los,Las,Le,Les";
                        // A file saved before PlayerVolumeSet existed reads it as null. The volume
                        // is seeded with 127 once and saved, so this block does not run on later
                        // loads.
                        if (!instance.PlayerVolumeSet.HasValue)
                        {
                            instance.PlayerVolumeSet = true;
                            instance.PlayerVolume = 127;
                            SaveSettings();
                        }

                        // The folder pass here runs after the field has been loaded, so a stored
                        // ImageCacheFolder is kept and only an empty one is filled.
                        ensureCustomNames();
                        ensureFolders();
                        ensureReleaseTypeMapper();

                        // 256 is the default width for the side bar when none is stored; only the
                        // load path applies it.
                        if (Instance.RsbWidth <= 0) Instance.RsbWidth = 256f;
                        // Both methods add only missing entries, so user-changed shortcuts and
                        // columns survive while newly introduced commands or columns are added.
                        createDefaultKeymappings();
                        createCustomUserColumns();


                    }
                    // From here on the checks run for both a fresh and a loaded instance.
                    if (!instance.CalculateUserDefinedFields.HasValue) instance.CalculateUserDefinedFields = true;
                    // LabelViewTemplate must be non-null here. DefaultInit always creates one,
                    // while the load path relies on the file containing it.
                    if (instance.LabelViewTemplate.DetailSortField1 == AlbumViewSortFields.None) instance.LabelViewTemplate.DetailSortField1 = AlbumViewSortFields.Album;
                    // Values at or below each threshold are replaced. A stored width of 512
                    // becomes 1024, while 600 is kept. The rendering time gets a floor of 16, and
                    // an FFT value of 8 or less becomes 64.
                    if (instance.SoniqueViewPortWidth <= 512)
                    {
                        instance.SoniqueViewPortWidth = 1024;
                    }
                    if (instance.SoniqueViewPortHeight <= 348)
                    {
                        instance.SoniqueViewPortHeight = 768;
                    }
                    if (instance.SoniqueRenderingTime <= 16)
                    {
                        instance.SoniqueRenderingTime = 16;
                    }
                    if (instance.WinampFFT <= 8)
                    {
                        instance.WinampFFT = 64;
                    }
                    if (instance.ActiveEq == null) instance.ActiveEq = new EqItem();
                    if (instance.DoNotShowAgainValues == null) instance.DoNotShowAgainValues = new Dictionary<string, bool>();
                    // Keeps the rendering time in 1..50: zero or below becomes 25, and anything
                    // above 50 is cut to 50.
                    if (instance.WMPRenderingTime <= 0) instance.WMPRenderingTime = 25;
                    if (instance.WMPRenderingTime > 50) instance.WMPRenderingTime = 50;
                    if (string.IsNullOrEmpty(instance.CustomAlbumPictureTemplate))
                    {
                        instance.CustomAlbumPictureTemplate = "{{albumartist}} - {{album}}";
                    }
                    // DefaultInit does not set this template, so a first run also gets it here.
                    // Tracks are sorted by CD, then track number, then file name.
                    if (instance.TrackViewTemplate == null)
                    {
                        instance.TrackViewTemplate = new TrackViewTemplate
                        {
                            SortField1 = TrackSortFields.CurrentCd,
                            SortField2 = TrackSortFields.CurrentTrack,
                            SortField3 = TrackSortFields.Filename
                        };
                    }
                    // Fallback for files that lack the artist album template. It sorts by album
                    // only, unlike the fuller default built by DefaultInit.
                    if (instance.ArtistAlbumViewTemplate == null)
                    {
                        instance.ArtistAlbumViewTemplate = new AlbumViewTemplate
                        {
                            SortField1 = AlbumViewSortFields.Album,
                        };
                    }
                    if (string.IsNullOrEmpty(instance.PlayerLine1))
                    {
                        instance.PlayerLine1 = "{{artist|Unknown artist}} - {{title|Untitled track}}{[{subtitle}]}{({remix})}";
                        instance.PlayerLine2 = "{{album|Untitled album}} - {({releaseyear})}";
                        instance.PlayerLine3 = "{{filetype}} - {{frequency}hz} - {{bitrate}kbps}";
                    }
                    // A stored length of 1 or less becomes 5.
                    if (instance.CrossfadeLength <= 1)
                    {
                        instance.CrossfadeLength = 5;
                    }
                    // Order matters: the crossfade start falls back to CrossfadeLength only after
                    // that length has been fixed, so an unset start becomes 5.
                    if (instance.WasapiBufferLength < 0.5) instance.WasapiBufferLength = 0.5;
                    if (instance.MyComputerQtWidth <= 10d) instance.MyComputerQtWidth = 320d;
                    if (instance.StartCrossfadeWhenXSecondsRemains <= 0) instance.StartCrossfadeWhenXSecondsRemains = instance.CrossfadeLength;
                    // Each template line is added with AppendLine, so every tag placeholder sits
                    // on its own line of the tooltip text.
                    if (string.IsNullOrEmpty(instance.AlbumTooltipTemplate))
                    {
                        #region templatecode
                        var sb = new System.Text.StringBuilder();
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
                        #endregion
                        instance.AlbumTooltipTemplate = sb.ToString();
                    }
                    if (string.IsNullOrEmpty(instance.ArtistTooltipTemplate))
                    {
                        #region templatecode
                        var sb = new System.Text.StringBuilder();
                        sb.AppendLine("{{artist}}");
                        sb.AppendLine("{From: {country}}");
                        sb.AppendLine("{Borned: {borned}}");
                        sb.AppendLine("{Formed: {formed}} {Disbanded; {disbanded}}");
                        sb.AppendLine("{{artisturl}}");
                        sb.AppendLine("{{totaltracks} tracks}");
                        #endregion
                        instance.ArtistTooltipTemplate = sb.ToString();
                    }

                    // A missing list, or one shorter than ten, is replaced whole by ten default
                    // names. Any names the shorter list held are dropped, not kept.
                    if (instance.MeUserColumnNames == null || instance.MeUserColumnNames.Count < 10)
                    {
                        var meUserColumnNames = new List<string>()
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
                        instance.MeUserColumnNames = meUserColumnNames;
                    }
                    // 0 means no stored value, so the carousel shows 23 items by default.
                    if (instance.CarouselItems == 0)
                    {
                        instance.CarouselItems = 23;
                    }
                  
                }

                return instance;
            }
        }

        /// <summary>
        /// Clears the node and state data of both explorer settings objects. It then clears the
        /// path on the shared object, not on this one.
        /// </summary>
        public void ClearMusicExplorerNodeData()
        {
            MusicExplorerSettings.Instance.ClearMusicExplorerNodeData();
            NewMusicExplorerSettings.Instance.ClearMusicExplorerStateData();
            instance.LastMusicExplorerPath = string.Empty;
        }
        #endregion
        #region Public properties

        public bool DoNotSavePcntToTags { get; set; }

        public int MaximumPicturesToDownload { get; set; }

        /// <summary>
        /// Built fresh on each read from the current settings. Version 2.4 saving is the opposite
        /// of SaveAsId3v23. Compatible-mode saving is copied from the shared object rather than
        /// this one, and stays at its type default when the shared object does not yet exist.
        /// </summary>
        public Id3V2TagModes Id3V2TagModes
        {
            get
            {
                var toRet = new Id3V2TagModes
                {
                    CompatibleMode = true,
                    SaveId3V24 = !SaveAsId3v23,
                    SaveInUnicode = true,
                };
                if (instance != null)
                {
                    toRet.SaveInCompatibleID3v2Mode = instance.SaveInCompatibleID3v2Mode;
                }
                return toRet;
            }
        }

        public AlbumViewTemplate AlbumViewTemplate { get; set; }

        public AlbumViewTemplate ArtistAlbumViewTemplate { get; set; }

        public double AlbumCarouselHeight { get; set; }

        public string LastMusicExplorerPath { get; set; }

        public bool UseNewMusicExplorer { get; set; }

        public string LastMyComputerFolder { get; set; }

        public int DesiredFrameRate { get; set; }

        public bool ShowTopImageOnDetailPages { get; set; }

        public bool NoGroupingInArtistDetails { get; set; }

        public bool UseOldOggReader { get; set; }

        public bool CollapseGenreStyles { get; set; }

        public bool HideGenreStyles { get; set; }

        public bool ShowTracklistInArtistDetailsSplitMode { get; set; }

        public bool UseParenthesisInMultipleArtists { get; set; }

        public string LastAddToPlaylist { get; set; }

        public bool CarouselFlatMode { get; set; }

        public int CarouselItems { get; set; }

        public bool CarouselSkew { get; set; }

        public bool ShowTracklistInAlbumDetailsSplitMode { get; set; }

        public int ForceRatingUserId { get; set; }

        /// <summary>
        /// No permissions object denies every tool, including NoLimit, because the null check comes
        /// first. Each known tool type maps to one permission flag, and any tool type not listed
        /// falls through to false.
        /// </summary>
        public bool CanUserExecTool(AccessToolTypes toolType)
        {
            if (ActiveUserPermissions == null) return false;
            if (toolType == AccessToolTypes.NoLimit) return true;
            if (toolType == AccessToolTypes.ManageUsersOptions) return ActiveUserPermissions.CanManageUsers;
            if (toolType == AccessToolTypes.EditTags) return ActiveUserPermissions.CanEditTags;
            if (toolType == AccessToolTypes.MoveRenameDelete) return ActiveUserPermissions.CanMoveRenameAndDelete;
            if (toolType == AccessToolTypes.ChangePicures) return ActiveUserPermissions.CanEditPictures;
            if (toolType == AccessToolTypes.AddUpdateLibrary) return ActiveUserPermissions.CanAddUpdateLibrary;
            if (toolType == AccessToolTypes.BackupRestore) return ActiveUserPermissions.CanBackupRestore;
            if (toolType == AccessToolTypes.AnalyseConvertDuplicates) return ActiveUserPermissions.CanAnalyseConvert;
            if (toolType == AccessToolTypes.RunScripts) return ActiveUserPermissions.CanRunScripts;
            return false;
        }

        /// <summary>
        /// Nullable so a file without it can be told apart; the shared pass in Instance turns a
        /// missing value into true.
        /// </summary>
        public bool? CalculateUserDefinedFields { get; set; }

        public bool ExcludeExtendedPlaylistInfoDuringExport { get; set; }

        public int StartCrossfadeWhenXSecondsRemains { get; set; }

        public bool ExportWithRelativePathsInPlaylists { get; set; }

        public bool MyComputerQtHidden { get; set; }

        public double MyComputerQtWidth { get; set; }

        public bool MyComputerDoNotScanSubFolders { get; set; }

        public bool ApplyQuickTagChangesWhenDataDiffersMyComputer { get; set; }

        public bool MultiSelectAlbums { get; set; }

        public double WasapiPeriod { get; set; }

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

        public bool NP_CollapseSuggestedTracks { get; set; }

        public bool NP_CollapseSimilarArtists { get; set; }

        public bool NP_CollapseFavouriteTracks { get; set; }

        public bool NP_CollapseAlbums { get; set; }

        public double NP_PicHeight { get; set; }

        public int NP_PicMode { get; set; }

        /// <summary>
        /// Not saved; it gates whether SaveSettings also saves MusicExplorerSettings.
        /// </summary>
        [JsonIgnore]
        public bool SaveMusicExplorerSettings { get; set; }

        /// <summary>
        /// Read from the user manager at ActiveUserIndex on every access. Assignments are
        /// discarded, so the serializer and callers cannot change it.
        /// </summary>
        [JsonIgnore]
        public string ActiveUserName
        {
            get
            {
                return Helium.Core.Utils.UserManager.Instance.GetUserByIndex(ActiveUserIndex).UserName;
            }
            set
            {

            }
        }

      

        /// <summary>
        /// Looks up the user at ActiveUserIndex. When none is found, it falls back to the first
        /// user's id, or 0 when there are no users. Only a found user also updates the cached
        /// CurrentUser, so the cache is not moved by the fallback cases. The setter ignores
        /// assignments.
        /// </summary>
        [JsonIgnore]
        public int ActiveUserId
        {
            get
            {
                var activeUser = Helium.Core.Utils.UserManager.Instance.GetUserByIndex(ActiveUserIndex);
                if (activeUser == null)
                {
                    if (Helium.Core.Utils.UserManager.Instance.Users.Count > 0) return Helium.Core.Utils.UserManager.Instance.Users[0].UserId;
                    return 0;
                }
                if (_currentUser != null) _currentUser.UserId = activeUser.UserId;
                return activeUser.UserId;
            }
            set
            {

            }
        }

        /// <summary>
        /// Created on first read with the then-active user id. Later reads of ActiveUserId update
        /// the same object rather than replacing it.
        /// </summary>
        [JsonIgnore]
        public Helium.Abstractions.Interfaces.ICurrentUser CurrentUser
        {
            get
            {
                if (_currentUser == null)
                {
                    _currentUser = new Helium.Models.Classes.CurrentUser
                    {
                        UserId = ActiveUserId,
                    };
                }
                return _currentUser;
            }
        }

        public ThumbnailSize ThumbnailSize { get; set; }

        /// <summary>
        /// Large gives 256, Medium gives 192, and Small or any other value gives 144.
        /// </summary>
        [JsonIgnore]
        public int ThumbnailWidth
        {
            get
            {
                if (ThumbnailSize == Models.ThumbnailSize.Large) return 256;
                if (ThumbnailSize == Models.ThumbnailSize.Medium) return 192;
                return 144;

            }
        }

        /// <summary>
        /// The height is the width for the size scaled by the album ratio. At 16:9, Large is 256 ×
        /// 9 / 16 = 144 and Small is 144 × 9 / 16 = 81. At 16:10, Medium is 192 × 10 / 16 = 120. A
        /// ratio or size not listed leaves the result at 0.
        /// </summary>
        [JsonIgnore]
        public int ThumbnailHeightAlbums
        {
            get
            {
                var res = 0;
                if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio1_1)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 256;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 192;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 144;
                }
                else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio4_3)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 192;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 144;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 108;
                }
                else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio16_9)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 144;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 108;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 81;
                }
                else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio16_10)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 160;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 120;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 90;
                }
                return res;

            }
        }

        /// <summary>
        /// The same table as the album heights, driven by the artist ratio. For example, 4:3 at
        /// Medium gives 192 × 3 / 4 = 144.
        /// </summary>
        [JsonIgnore]
        public int ThumbnailHeightArtists
        {
            get
            {

                var res = 0;
                if (ThumbnailRatioArtists == ThumbnailRatios.Ratio1_1)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 256;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 192;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 144;
                }
                else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio4_3)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 192;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 144;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 108;
                }
                else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio16_9)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 144;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 108;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 81;
                }
                else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio16_10)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 160;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 120;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 90;
                }
                return res;



            }
        }

        /// <summary>
        /// The same table again, driven by the label ratio. For example, 1:1 at Small gives 144.
        /// </summary>
        [JsonIgnore]
        public int ThumbnailHeightLabels
        {
            get
            {

                var res = 0;
                if (ThumbnailRatioLabels == ThumbnailRatios.Ratio1_1)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 256;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 192;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 144;
                }
                else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio4_3)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 192;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 144;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 108;
                }
                else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio16_9)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 144;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 108;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 81;
                }
                else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio16_10)
                {
                    if (ThumbnailSize == Models.ThumbnailSize.Large) res = 160;
                    if (ThumbnailSize == Models.ThumbnailSize.Medium) res = 120;
                    if (ThumbnailSize == Models.ThumbnailSize.Small) res = 90;
                }
                return res;



            }
        }

        /// <summary>
        /// Cached thumbnails always use the Large width of 256, whatever ThumbnailSize is.
        /// </summary>
        [JsonIgnore]
        public int ThumbnailCacheWidth
        {
            get { return 256; }
        }

        /// <summary>
        /// The cache height is 256 scaled by the album ratio: 1:1 gives 256, 4:3 gives 192, 16:9
        /// gives 144 and 16:10 gives 160. Any other ratio gives 0.
        /// </summary>
        [JsonIgnore]
        public int ThumbnailCacheHeightAlbums
        {
            get
            {
                var res = 0;
                if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio1_1)
                {
                    res = 256;
                }
                else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio4_3)
                {
                    res = 192;
                }
                else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio16_9)
                {
                    res = 144;
                }
                else if (ThumbnailRatioAlbums == ThumbnailRatios.Ratio16_10)
                {
                    res = 160;
                }
                return res;

            }
        }

        /// <summary>
        /// Same ratio table as the album cache height, using the artist ratio.
        /// </summary>
        [JsonIgnore]

        public int ThumbnailCacheHeightArtists
        {
            get
            {
                var res = 0;
                if (ThumbnailRatioArtists == ThumbnailRatios.Ratio1_1)
                {
                    res = 256;
                }
                else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio4_3)
                {
                    res = 192;
                }
                else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio16_9)
                {
                    res = 144;
                }
                else if (ThumbnailRatioArtists == ThumbnailRatios.Ratio16_10)
                {
                    res = 160;
                }
                return res;

            }
        }

        /// <summary>
        /// Same ratio table as the album cache height, using the label ratio.
        /// </summary>
        [JsonIgnore]
        public int ThumbnailCacheHeightLabels
        {
            get
            {
                var res = 0;
                if (ThumbnailRatioLabels == ThumbnailRatios.Ratio1_1)
                {
                    res = 256;
                }
                else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio4_3)
                {
                    res = 192;
                }
                else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio16_9)
                {
                    res = 144;
                }
                else if (ThumbnailRatioLabels == ThumbnailRatios.Ratio16_10)
                {
                    res = 160;
                }
                return res;

            }
        }

        public bool ShowRemainingTime { get; set; }

        public string LastUsedRenameTemplate { get; set; }

        public string UndefinedReleaseType { get; set; }

        public bool DoNotRenderPageStatistics { get; set; }

        public string DefaultScript { get; set; }

        /// <summary>
        /// Saved flag recording that the one-time compatible-mode default has been applied by the
        /// loader.
        /// </summary>
        public bool DefaultForCompatibleModeSet { get; set; }

        /// <summary>
        /// Consulted by CanUserExecTool; null here denies every tool.
        /// </summary>
        public UserPermissions ActiveUserPermissions { get; set; }
        public bool AutoLogin { get; set; }

        public bool IsDefaultUser { get; set; }

        public bool PlayQueueIsDocked { get; set; }

        public bool UseTrueId3v24 { get; set; }

        public bool ApplyUnmatchedRating { get; set; }

        /// <summary>
        /// Copied into Id3V2TagModes from the shared object.
        /// </summary>
        public bool SaveInCompatibleID3v2Mode { get; set; }

        public bool SaveAPICDescInUnicode { get; set; }

        /// <summary>
        /// Inverted into SaveId3V24 by Id3V2TagModes.
        /// </summary>
        public bool SaveAsId3v23 { get; set; }

        public bool StoreITunesTags { get; set; }

        public string ActiveAudioFile { get; set; }

        public string WmaArtistSeparator { get; set; }

        public bool PadTrackNumbersWithZeros { get; set; }

        public bool ForceClearWaveIntergerTags { get; set; }

        public bool UpdateFileTimeOnSave { get; set; }

        public bool RemoveExistingVorbisFieldsOnSave { get; set; }

        public bool SaveTaggingTime { get; set; }

        public bool ForceClearSubtracks { get; set; }

        public bool SaveVorbisArtistsSeparated { get; set; }

        public TrackListLinkTypes UserColumn1Link { get; set; }

        public TrackListLinkTypes UserColumn2Link { get; set; }

        public TrackListLinkTypes UserColumn3Link { get; set; }

        public TrackListLinkTypes UserColumn4Link { get; set; }

        public TrackListLinkTypes UserColumn5Link { get; set; }

        public string PlayerLine1 { get; set; }

        public string PlayerLine2 { get; set; }

        public string PlayerLine3 { get; set; }

        public ViewModes ReleasesViewMode { get; set; }

        public ViewModes ArtistsViewMode { get; set; }

        public bool OverrideReadOnlyAttributeOnSave { get; set; }

        public bool ForceSaveGainTags { get; set; }

        public bool AvoidLoadingPictureData { get; set; }

        public bool ForceCopyAlbumPicturesDuringAdd { get; set; }

        public bool PriorotizePicturesFromTags { get; set; }

        public string CustomAlbumPictureTemplate { get; set; }

        public string LastMeCopyFolder { get; set; }

        public string LastMeMoveFolder { get; set; }

        public int WMPRenderingTime { get; set; }

        public bool AlbumViewAsList { get; set; }

        public int FontSizeChange { get; set; }

        public int LastAlbumId { get; set; }

        public int LastArtistId { get; set; }

        public int LastLabelId { get; set; }

        public int LastTrackId { get; set; }

        public List<CustomTracklistColumn> CustomTrackListColumns { get; set; }

        public TrackViewTemplate TrackViewTemplate { get; set; }

        public ArtistViewTemplate ArtistViewTemplate { get; set; }

        public LabelViewTemplate LabelViewTemplate { get; set; }

        public bool UseRgWhenEqIsActive { get; set; }

        public bool VisualizationWasActive { get; set; }

        public ReplayGainModes ReplayGainMode { get; set; }

        public bool ClearPlayQueueOnDoubleClick { get; set; }

        public Dictionary<string, WindowStateHolder> WindowStates { get; set; }

        public List<KeyToCommand> KeyToCommands { get; set; }

        public string LastUsedPluginName { get; set; }

        public int LastUsedPluginModule { get; set; }

        public Dictionary<string, bool> DoNotShowAgainValues { get; set; }

        public int WinampFFT { get; set; }

        public bool AutoHideShowNowPlayingWhenStartingVis { get; set; }

        public int SoniqueRenderingTime { get; set; }

        public int SoniqueViewPortWidth { get; set; }

        public int SoniqueViewPortHeight { get; set; }

        public bool SoniqueUseCover { get; set; }

        public bool SoniqueShowFps { get; set; }

        public int? DockedVisHeight { get; set; }

        public bool DockVisInNowPlaying { get; set; }

        /// <summary>
        /// Nullable so a file without the value can be told apart; the loader fills 0.4 in that
        /// case.
        /// </summary>
        public double? BackgroundOpacity { get; set; }

        public double BackgroundBlur { get; set; }

        public BackgroundPictureModes BackgroundPictureMode { get; set; }

        public double? BackgroundOpacityArtists { get; set; }

        public double BackgroundBlurArtists { get; set; }

        public BackgroundPictureModes BackgroundPictureModeArtists { get; set; }

        public bool DisableAutoCheckForUpdates { get; set; }

        public string GlobalFilter { get; set; }

        /// <summary>
        /// A plain wrapper over _eqActive, saved with the other settings.
        /// </summary>
        public bool EqActive
        {
            get
            {
                return _eqActive;
            }
            set
            {
                _eqActive = value;
            }
        }

        /// <summary>
        /// The loader creates an empty EqItem when none is stored.
        /// </summary>
        public EqItem ActiveEq { get; set; }

        public string TagEditorTemplateFile { get; set; }

        public int TagEditorLyricsHeight { get; set; }

        public int TagEditorBioHeight { get; set; }

        public int TagEditorPicturesHeight { get; set; }

        public int TagEditorCommentsHeight { get; set; }

        public int TagEditorTxxxHeight { get; set; }

        public bool CenterActiveTrackInPlayQueue { get; set; }

        public bool CopyPicturesToAlbumFolder { get; set; }

        public int WaveformUpdateInterval { get; set; }

        public int WaveformHeight { get; set; }

        public bool ShowWaveForm { get; set; }

        public VisualizationType VisualizationType { get; set; }

        public SpectogramQuality SpectogramQuality { get; set; }

        public SpectogramColorScheme SpectogramColorScheme { get; set; }

        public double SpectogramScaling { get; set; }

        public bool UseLightTheme { get; set; }

        public bool ShowAlerts { get; set; }

        public bool ShowAlertsOnlyWhenHeliumIsNotActive { get; set; }

        public DatabaseTypes DatabaseType { get; set; }

        public bool UseAdvancedTagEditor { get; set; }

        public bool UseRemoteWebService { get; set; }

        public string ActiveLanguage { get; set; }

        public int WebservicePort { get; set; }

        public bool RenameFilesMoveRemaining { get; set; }

        public bool UseWASAPI { get; set; }

        public bool WasapiExclusiveMode { get; set; }

        public double WasapiBufferLength { get; set; }

        public int? WasapiPlaybackDevice { get; set; }

        public bool UseSortOrder { get; set; }

        public bool ShowSortOrderValues { get; set; }

        public bool TagEditorOverwriteDownload { get; set; }

        public List<string> MeUserColumnNames { get; set; }

        public string Filename { get; set; }

        /// <summary>
        /// The connection properties are overwritten from the database settings file whenever that
        /// file exists and loads.
        /// </summary>
        public string Server { get; set; }

        public string Database { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Set only by the constructor, to the time-stamped name built there.
        /// </summary>
        public string LogFilename { get; private set; }

        public int Port { get; set; }

        public int UserId { get; set; }

        public string CurrentFile { get; set; }

        public bool UseGlobalHotkeys { get; set; }

        public bool ExtendedLogging { get; set; }

        public string ArtistTooltipTemplate { get; set; }

        public string AlbumTooltipTemplate { get; set; }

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

        public bool AutoIncTracksActive { get; set; }

        public bool CapitalizerActive { get; set; }

        public bool AutoSetSortOrder { get; set; }

        public string SortOrderWords { get; set; }

        public bool SaveId3v1 { get; set; }

        /// <summary>
        /// Returns a new fixed list on every read, so changes made to the returned list are not
        /// kept.
        /// </summary>
        public List<string> SelectedLabelInfoPlugins
        {
            get
            {
                return new List<string> { "Discogs plug-in" };
            }
        }

        public List<string> SelectedArtistInfoPlugins
        {
            get
            {
                return new List<string> { "Last.fm", };
            }
        }

        public List<string> SelectedArtistPicturePlugins
        {
            get
            {
                var toRet = new List<string>
                {
                    "Spotify",
                    "Last.fm",
                };
                return toRet;
            }
        }

        /// <summary>
        /// Same fixed, freshly built list as the artist picture sources, built again on each read.
        /// </summary>
        public List<string> SelectedAlbumPicturePlugins
        {
            get
            {
                var toRet = new List<string>
                {
                    "Spotify",
                    "Last.fm",
                };
                return toRet;

            }
        }

        /// <summary>
        /// Resolves the plug-in folder next to the executing assembly and builds the path on each
        /// read. It does not create the folder.
        /// </summary>
        [JsonIgnore]
        public string PluginsPath
        {
            get
            {
                var courntExePath = Assembly.GetExecutingAssembly().Location;
                var folder = Path.GetDirectoryName(courntExePath);
                folder = Path.Combine(folder, "HeliumPlugins");
                return folder;
            }
        }

        #endregion

        #region Load / Save extract artists and excludes


        /// <summary>
        /// Returns the artist-splitting words as original to replacement pairs. A missing file is
        /// first filled with the default pairs. Several spellings map to one form, so "ft", "ft."
        /// and "featuring" all become "feat.".
        /// </summary>
        public List<ExtractArtistCommand> LoadExtractArtistsCommandList()
        {
            string file = TalrofenHelpers.ExtractArtistsCommandsFile;
            string serializedInstance = string.Empty;
            if (!File.Exists(file))
            {
                var defaultStuff = new List<ExtractArtistCommand>
                {
                    new ExtractArtistCommand{ Original = "ft", Replacement="feat."},
                    new ExtractArtistCommand{ Original = "ft.", Replacement="feat."},
                    new ExtractArtistCommand{ Original = "feat", Replacement="feat."},
                    new ExtractArtistCommand{ Original = "feat.", Replacement="feat."},
                    new ExtractArtistCommand{ Original = "featuring", Replacement="feat."},
                    new ExtractArtistCommand{ Original = "vs", Replacement="vs."},
                    new ExtractArtistCommand{ Original = "vs.", Replacement="vs."},
                    new ExtractArtistCommand{ Original = "pres", Replacement="presents"},
                    new ExtractArtistCommand{ Original = "pres.", Replacement="presents"},
                    new ExtractArtistCommand{ Original = "present", Replacement="presents"},
                    new ExtractArtistCommand{ Original = "present.", Replacement="presents"},
                    new ExtractArtistCommand{ Original = "presents", Replacement="presents"},
                    new ExtractArtistCommand{ Original = "presents.", Replacement="presents"},
                    new ExtractArtistCommand{ Original = "and", Replacement="and"},
                    new ExtractArtistCommand{ Original = "&", Replacement="&"},
                    new ExtractArtistCommand{ Original = "meets", Replacement="meets"},
                    new ExtractArtistCommand{ Original = "joins", Replacement="joins"},
                    new ExtractArtistCommand{ Original = "with", Replacement="with"},
                    new ExtractArtistCommand{ Original = "mit", Replacement="mit"},
                    new ExtractArtistCommand{ Original = "battles", Replacement="battles"},
                    new ExtractArtistCommand{ Original = "aka", Replacement="aka"},
                    new ExtractArtistCommand{ Original = "remixed by", Replacement="remixed by"},
                    new ExtractArtistCommand{ Original = "presenting", Replacement="presents"},
                    new ExtractArtistCommand{ Original = "+", Replacement="and"},
                    new ExtractArtistCommand{ Original = "und", Replacement="und"},
                };

                // The defaults are written and then read back from the file, so the first call
                // returns exactly what later calls will read. Read, write or parse errors are not
                // caught here and reach the caller.
                serializedInstance = JsonConvert.SerializeObject(defaultStuff, Formatting.Indented);
                File.WriteAllText(file, serializedInstance);
            }
            serializedInstance = File.ReadAllText(file);
            return JsonConvert.DeserializeObject<List<ExtractArtistCommand>>(serializedInstance);
        }

        /// <summary>
        /// Replaces the whole commands file with the given list; a null list is serialized as null.
        /// </summary>
        public void SaveMultipleArtistCommands(List<ExtractArtistCommand> commands)
        {
            string file = TalrofenHelpers.ExtractArtistsCommandsFile;
            string serializedInstance = JsonConvert.SerializeObject(commands, Formatting.Indented);
            File.WriteAllText(file, serializedInstance);
        }

        /// <summary>
        /// Artist names kept whole when splitting, probably because they contain joining words such
        /// as "&amp;". A missing file is created with two defaults before being read back.
        /// </summary>
        public List<string> LoadExtractArtistsExcludeList()
        {
            string file = TalrofenHelpers.ExtractArtistsExcludeFile;
            string serializedInstance = string.Empty;
            if (!File.Exists(file))
            {
                var defaultStuff = new List<string>
                {
                    "Aly & Fila",
                    "Earth, Wind & Fire"
                };

                serializedInstance = JsonConvert.SerializeObject(defaultStuff, Formatting.Indented);
                File.WriteAllText(file, serializedInstance);
            }
            serializedInstance = File.ReadAllText(file);
            return JsonConvert.DeserializeObject<List<string>>(serializedInstance);

        }

        /// <summary>
        /// Overwrites the exclude file with the given list; a null list is serialized as null.
        /// </summary>
        public void SaveExtractArtistExcludeList(List<string> excludes)
        {
            string serializedInstance = JsonConvert.SerializeObject(excludes, Formatting.Indented);
            string file = TalrofenHelpers.ExtractArtistsExcludeFile;
            File.WriteAllText(file, serializedInstance);
        }

        #endregion

        #region Load / Save settings

        /// <summary>
        /// Copies eight connection values from the separate database settings file into this
        /// object. Nothing happens when that file is missing, and errors while reading or parsing
        /// reach the caller.
        /// </summary>
        private void loadDatabaseSettings()
        {
            if (File.Exists(TalrofenHelpers.DatabaseSettingsFile))
            {
                var x = new ConnectionData();
                string serializedInstance = File.ReadAllText(TalrofenHelpers.DatabaseSettingsFile);
                x = JsonConvert.DeserializeObject<ConnectionData>(serializedInstance);
                Filename = x.Filename;
                Server = x.Server;
                Database = x.Database;
                Password = x.Password;
                Username = x.Username;
                Port = x.Port;
                DatabaseType = x.DatabaseType;
                UserId = x.UserId;
            }


        }

        #endregion

        #region System / Force / Override fields

        [JsonIgnore]
        public string ActiveSql
        {
            get; set;
        }

        #endregion

        #region IIMTagSettings Members


        /// <summary>
        /// Exposes the shared user manager through the interface type the tag settings expect.
        /// </summary>
        [JsonIgnore]
        public ZalreLia.Abstractions.Interfaces.IUserManager UserManager
        {
            get { return Helium.Core.Utils.UserManager.Instance; }
        }



        #endregion

        public List<NodeType> AvailableRootNodes { get; set; }

        #region extractartist settings
        /// <summary>
        /// Display names for the release types, looked up by GetReleaseTypeName. RT_Undefined is
        /// JsonIgnore, while the others are saved.
        /// </summary>
        [JsonIgnore]
        public String RT_Undefined { get; set; }
        public String RT_Maxi { get; set; }
        public String RT_Album { get; set; }
        public String RT_Anthology { get; set; }
        public String RT_Bootleg { get; set; }
        public String RT_Sampler { get; set; }
        public String RT_LivePerformance { get; set; }
        public String RT_Compilation { get; set; }
        public String RT_AudioBook { get; set; }
        public String RT_SoundEffects { get; set; }
        public String RT_Video { get; set; }
        public String RT_DVD { get; set; }
        public String RT_Digital { get; set; }
        public String RT_EP { get; set; }
        public String RT_Soundtrack { get; set; }

        /// <summary>
        /// Maps each release type to its display name. The five custom types are read from the
        /// shared object rather than this one, and any type not listed returns an empty string.
        /// </summary>
        public string GetReleaseTypeName(ReleaseTypes releaseType)
        {
            switch (releaseType)
            {
                case ReleaseTypes.Undefined: return RT_Undefined;
                case ReleaseTypes.Maxi: return RT_Maxi;
                case ReleaseTypes.Album: return RT_Album;
                case ReleaseTypes.Anthology: return RT_Anthology;
                case ReleaseTypes.Bootleg: return RT_Bootleg;
                case ReleaseTypes.Sampler: return RT_Sampler;
                case ReleaseTypes.Soundtrack: return RT_Soundtrack;
                case ReleaseTypes.LivePerformance: return RT_LivePerformance;
                case ReleaseTypes.Compilation: return RT_Compilation;
                case ReleaseTypes.AudioBook: return RT_AudioBook;
                case ReleaseTypes.SoundEffects: return RT_SoundEffects;
                case ReleaseTypes.Video: return RT_Video;
                case ReleaseTypes.DVD: return RT_DVD;
                case ReleaseTypes.Digital: return RT_Digital;
                case ReleaseTypes.EP: return RT_EP;
                case ReleaseTypes.CustomReleaseType1: return Instance.CustomReleaseType1;
                case ReleaseTypes.CustomReleaseType2: return Instance.CustomReleaseType2;
                case ReleaseTypes.CustomReleaseType3: return Instance.CustomReleaseType3;
                case ReleaseTypes.CustomReleaseType4: return Instance.CustomReleaseType4;
                case ReleaseTypes.CustomReleaseType5: return Instance.CustomReleaseType5;
            }
            return string.Empty;
        }




        /// <summary>
        /// The five custom release type names are JsonIgnore; DefaultInit and the loader assign
        /// their defaults on each start.
        /// </summary>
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
        #endregion

        #region custom field mapper

        /// <summary>
        /// The ten custom field names are JsonIgnore and are re-filled by ensureCustomNames on each
        /// start.
        /// </summary>
        [JsonIgnore]
        public string CustomFieldName1 { get; set; }

        [JsonIgnore]
        public string CustomFieldName2 { get; set; }

        [JsonIgnore]
        public string CustomFieldName3 { get; set; }

        [JsonIgnore]
        public string CustomFieldName4 { get; set; }

        [JsonIgnore]
        public string CustomFieldName5 { get; set; }

        [JsonIgnore]
        public string CustomFieldName6 { get; set; }

        [JsonIgnore]
        public string CustomFieldName7 { get; set; }

        [JsonIgnore]
        public string CustomFieldName8 { get; set; }

        [JsonIgnore]
        public string CustomFieldName9 { get; set; }

        [JsonIgnore]
        public string CustomFieldName10 { get; set; }

        /// <summary>
        /// Unlike the names, the ten mappings are saved in the settings file.
        /// </summary>
        public string CustomFieldMap1 { get; set; }

        public string CustomFieldMap2 { get; set; }

        public string CustomFieldMap3 { get; set; }

        public string CustomFieldMap4 { get; set; }

        public string CustomFieldMap5 { get; set; }

        public string CustomFieldMap6 { get; set; }

        public string CustomFieldMap7 { get; set; }

        public string CustomFieldMap8 { get; set; }

        public string CustomFieldMap9 { get; set; }

        public string CustomFieldMap10 { get; set; }

        /// <summary>
        /// Per-field maximum lengths for the ten custom fields, saved with the settings; they are 0
        /// when never set.
        /// </summary>
        public int CustomMaxLength1 { get; set; }
        public int CustomMaxLength2 { get; set; }
        public int CustomMaxLength3 { get; set; }
        public int CustomMaxLength4 { get; set; }
        public int CustomMaxLength5 { get; set; }
        public int CustomMaxLength6 { get; set; }
        public int CustomMaxLength7 { get; set; }
        public int CustomMaxLength8 { get; set; }
        public int CustomMaxLength9 { get; set; }
        public int CustomMaxLength10 { get; set; }

        #endregion

        public int LastView { get; set; }

        public string ArtistImageFolder { get; set; }

        public string AlbumImageFolder { get; set; }

        public bool ExtendedDataLoading { get; set; }

        public string UntitledAlbum { get; set; }

        public string UntitledArtist { get; set; }

        public bool AdvancedViewMode { get; set; }

        /// <summary>
        /// Returns "N" only for MySQL databases and an empty string for every other database type.
        /// </summary>
        [JsonIgnore]
        public string DbPrefix
        {
            get
            {
                if (DatabaseType == DatabaseTypes.MySql) return "N";
                return string.Empty;
            }
        }

        public int YearsLeftSidebarWidth { get; set; }

        public int GenresLeftSidebarWidth { get; set; }

        public int MusicExplorerLeftSidebarWidth { get; set; }

        public string LabelImageFolder { get; set; }

        public string VariousArtists { get; set; }

        public int ActivePlayQueueIndex { get; set; }

        public int ActiveTrackId { get; set; }

        public int PlayQueueId { get; set; }

        public int PlayerVolume { get; set; }

        /// <summary>
        /// Null marks a file saved before this flag existed, so the loader seeds the volume once.
        /// </summary>
        public bool? PlayerVolumeSet { get; set; }

        public bool OverwriteAlbumImages { get; set; }

        public bool OverwriteArtistImages { get; set; }

        public bool OverwriteLabelImages { get; set; }

        /// <summary>
        /// Filled with the common cache folder by ensureFolders when empty.
        /// </summary>
        public string ImageCacheFolder { get; set; }

        public string StoredArtistSortOrder { get; set; }

        public bool AvoidSortOrderUpdate { get; set; }

        /// <summary>
        /// Index into the user manager's list. ActiveUserName, ActiveUserId and
        /// ActiveUserVisualName are all derived from it.
        /// </summary>
        public int ActiveUserIndex { get; set; }

        public bool AddPicturesFromTags { get; set; }

        public bool SaveId3V1Tags { get; set; }

        public bool UpdateLibraryRemoveUnavailable { get; set; }

        public bool UpdateLibraryRemoveUnavailableRoots { get; set; }

        /// <summary>
        /// Read-only pass-through to the add-log file path.
        /// </summary>
        public string AddLogFile { get { return TalrofenHelpers.AddLogFile; } }

        public bool UpdateLibraryForceSync { get; set; }

        /// <summary>
        /// Every read creates the directory if it is missing, so callers get an existing folder. A
        /// null stored path makes the read throw. ensureFolders sets this path, with a trailing
        /// backslash, on both startup paths.
        /// </summary>
        public string TempPath
        {
            get
            {
                Directory.CreateDirectory(tempPath);
                return tempPath;
            }
            private set
            {
                tempPath = value;
            }
        }

        private string tempPath;


        /// <summary>
        /// Looked up from the user manager at ActiveUserIndex on each read, in the same way as
        /// ActiveUserName.
        /// </summary>
        [JsonIgnore]
        public string ActiveUserVisualName
        {
            get
            {
                return Helium.Core.Utils.UserManager.Instance.GetUserByIndex(ActiveUserIndex).VisualName;
            }
        }
    }
}
