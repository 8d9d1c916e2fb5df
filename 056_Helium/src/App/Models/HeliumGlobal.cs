/*
 * Holds the process-wide application settings and also serves as the application-paths,
 * tag-settings and custom-field-mapper implementations. Instance loads the object once, under a
 * lock, from a JSON file under the user's local application data folder, repairs a few values and
 * caches it. SaveSettings serializes that same instance back to the same file. Many tag options
 * are fixed expression-bodied values that no caller or JSON file can change.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Translation;
using Helium.App.Models.Types;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.ID3v2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Helium.App.Models
{
    public class HeliumGlobal : IApplicationPaths, IIMTagSettings, ICustomFieldMapper
    {
        /// <summary>
        /// Guards the first creation of _instance, so the file is read only once even when several
        /// threads ask at the same time.
        /// </summary>
        private static readonly object LockObject = new();

        /// <summary>
        /// Null until Instance is first read; never reset afterwards.
        /// </summary>
        private static HeliumGlobal _instance;

        public bool DirectSoundDeviceSet { get; set; }

        public int DirectSoundDevice { get; set; }

        /// <summary>
        /// A loaded value of zero or less is set back to 500 by Instance.
        /// </summary>
        public int DirectSoundBuffer { get; set; } = 500;

        public int MixerBuffer { get; set; }

        public string CustomGainApp { get; set; }

        public string CustomGainArgsTrack { get; set; }

        public string CustomGainArgsAlbum { get; set; }



        // IIMTagSettings

        public bool SaveBpmAsInt { get; }

        public bool ClearId3v1 => false;

        public bool DoNotClearApeTagsWhenSavingId3v2 => true;

        public bool SaveAsId3v23 => false;

        public int ForceRatingUserId { get; set; }

        public string ActiveUserName { get; set; }

        public int ActiveUserId { get; set; }

        public bool IsDefaultUser { get; set; }

        public bool ApplyUnmatchedRating { get; set; }

        public bool SaveAPICDescInUnicode => true;

        public bool StoreITunesTags => true;

        public string ActiveAudioFile { get; set; }

        public string WmaArtistSeparator => " & ";

        public bool PadTrackNumbersWithZeros => true;

        public bool ForceClearWaveIntergerTags => true;

        public bool UpdateFileTimeOnSave => false;

        public bool RemoveExistingVorbisFieldsOnSave { get; set; }

        public bool ForceSaveGainTags { get; set; }

        public bool SaveTaggingTime => true;

        public bool ForceClearSubtracks { get; set; }

        public bool SaveVorbisArtistsSeparated => false;

        public bool OverrideReadOnlyAttributeOnSave => true;

        /// <summary>
        /// Always null; this object supplies no user manager.
        /// </summary>
        public IUserManager UserManager => null;

        public bool AvoidLoadingPictureData { get; set; }

        public bool UseOldOggReader => false;

        /// <summary>
        /// Returns a new empty dictionary on every read, so entries added to the result are not
        /// kept.
        /// </summary>
        public Dictionary<ReleaseTypes, string> ReleaseTypeMapper => new();

        public bool FallbackYear => true;

        /// <summary>
        /// Has no setter and no initializer, so it stays false, including after loading from JSON.
        /// </summary>
        public bool ConvertTdrcToTyer { get; }

        public bool SaveInCompatibleID3v2Mode { get; set; }

        public bool ReadAlbumArtistFromTPE2 { get; set; }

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

        public Id3V2TagModes Id3V2TagModes { get; set; }

        // Appearance settings

        public int FontSizeChange { get; set; } = 0;

        public bool UseLightTheme { get; set; } = false;

        /// <summary>
        /// Null means no theme has been chosen yet.
        /// </summary>
        public ColorThemeDefinition ActiveTheme { get; set; } = null;

        public ThumbnailSize ThumbnailSize { get; set; } = ThumbnailSize.Medium;

        public int WaveformHue { get; set; } = 0;

        // Capitalizer settings
        public bool CapitalizerActive { get; set; } = true;

        public string CapitalizerDelimiters { get; set; } = "-/";

        public List<string> CapitalizerCustomWordList { get; set; } = new();

        // General
        public int AlbumInfoWidth { get; set; } = 0;

        // Settings for splitter
        public int SplitterEncodingMode { get; set; } = 0;

        public bool SplitterAddToDatabase { get; set; } = true;

        public bool SplitterOutputToSamePath { get; set; } = false;

        public bool SplitterRemoveSourceFile { get; set; } = false;
        
        public bool HideWaveFormInSplitter { get; set; } = false;

        /// <summary>
        /// A JSON null here would override the initializer; Instance puts an empty dictionary back
        /// in that case.
        /// </summary>
        public Dictionary<string, WindowStateHolder> WindowStates { get; set; } = new();

        // Language stuff related to the active language for this installation of Helium
        public string ActiveLanguageFile { get; set; } = "en-en.xml";

        /// <summary>
        /// These English defaults apply only until a settings file with other values is loaded.
        /// </summary>
        public string VariousArtists { get; set; } = "Various Artists";

        public string UntitledAlbum { get; set; } = "Untitled album";

        public string UntitledArtist { get; set; } = "Unknown artist";

        public string RT_Undefined { get; set; } = "Undefined";

        public string RT_Maxi { get; set; } = "Maxi";

        public string RT_Album { get; set; } = "Album";

        public string RT_Anthology { get; set; } = "Anthology";

        public string RT_Bootleg { get; set; } = "Bootleg";

        public string RT_Sampler { get; set; } = "Sampler";

        public string RT_Soundtrack { get; set; } = "Soundtrack";

        public string RT_LivePerformance { get; set; } = "Live Performance";

        public string RT_Compilation { get; set; } = "Compilation";

        public string RT_AudioBook { get; set; } = "Audio Book";

        public string RT_SoundEffects { get; set; } = "Sound Effects";

        public string RT_Video { get; set; } = "Video";

        public string RT_DVD { get; set; } = "DVD";

        public string RT_Digital { get; set; } = "Digital";

        public string RT_EP { get; set; } = "EP";

        private string _tempPath;
        /// <summary>
        /// Every read with a path set creates the folder if it is missing, including the read made when the
        /// settings are serialized.
        /// </summary>
        public string TempPath
        {
            get
            {
                if (!string.IsNullOrEmpty(_tempPath))
                {
                    // CreateDirectory does nothing when the folder already exists.
                    Directory.CreateDirectory(_tempPath);
                }
                return _tempPath;
            }
            set => _tempPath = value;
        }

        /// <summary>
        /// Computed on every read; the settings live in globalSettings.json inside fixed subfolders
        /// of the local application data folder.
        /// </summary>
        private static string SettingsFile
        {
            get
            {
                string appDataRoot = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string dir = Path.Combine(appDataRoot, "Lornevik Software", "Helium Splitter");
                return Path.Combine(dir, "globalSettings.json");
            }
        }

        /// <summary>
        /// Every read takes the lock, including reads after the settings are loaded.
        /// </summary>
        public static HeliumGlobal Instance
        {
            get
            {
                lock (LockObject)
                {
                    if (_instance != null) return _instance;

                    _instance = Load();

                    // Repairs the value after a load, because the settings file can hold a null
                    // for this property.
                    _instance.WindowStates ??= new Dictionary<string, WindowStateHolder>();
                        
                    if (_instance.DirectSoundBuffer <= 0)
                    {
                        _instance.DirectSoundBuffer = 500;
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Starts from the defaults. A missing file, unreadable JSON, or a JSON null all keep the
        /// defaults without any report. Properties absent from the file keep their initializer
        /// values, so a file holding only {"UseLightTheme":true} still gives a DirectSoundBuffer of
        /// 500.
        /// </summary>
        private static HeliumGlobal Load()
        {
            // Default values
            HeliumGlobal settings = new();

            try
            {
                if (File.Exists(SettingsFile))
                {
                    string json = File.ReadAllText(SettingsFile);
                    HeliumGlobal loaded = JsonSerializer.Deserialize<HeliumGlobal>(json);
                    if (loaded != null)
                    {
                        settings = loaded;
                    }
                }
            }
            catch
            {
                // Ignore and use defaults
            }
            return settings;
        }

        /// <summary>
        /// Creates the folder first because File.WriteAllText does not create missing directories.
        /// If Instance has not been read yet, serializing it loads the settings first.
        /// </summary>
        public static void SaveSettings()
        {
            try
            {
                string? dir = Path.GetDirectoryName(SettingsFile);

                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Read-only values such as ClearId3v1 are written out too, but they have no
                // setter, so a later load ignores them. Reading TempPath during serialization also
                // creates its folder.
                string jsonString = JsonSerializer.Serialize(Instance);

                File.WriteAllText(SettingsFile, jsonString);
            }
            catch (Exception ex)
            {
                // The warning goes through ServiceLocator, so a failed save reaches the log only
                // after SetContainer has run; otherwise this call throws out of the method.
                ServiceLocator.Instance.Log.Warning($"Unable to save settings: {ex.Message}");
            }
        }
    }
}
