/*
 * Holds the settings for syncing audio files to a destination folder or an MTP device, in a shape
 * Newtonsoft.Json can persist; members marked JsonIgnore are computed and are not stored.
 * IsExtensionSupported maps a file extension to an AudioFileTypes value and checks it against the
 * user's checked entries in SupportedFileFormats. DeviceSyncModelHelper builds a starting
 * configuration with thirteen formats checked, one source folder and a destination path template.
 * SelectedAudioType raises change notification on IsChecked so that checkbox bindings stay in
 * sync.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using ZalreLia.Abstractions.Types;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DeviceSync
{
    public class DeviceSyncModel
    {
        public bool SyncToMtp { get; set; }
        public string? MtpName { get; set; }
        public string? DestinationFolder { get; set; }

        public List<SelectedAudioType>? SupportedFileFormats { get; set; }

        public List<SyncItem>? SyncItems { get; set; }

        public string? DestinationFormat { get; set; }

        public bool DeleteItemsThatDoesNotExistsInSyncList { get; set; }

        public string? MtpRootPath { get; set; }

        [JsonIgnore]
        public string? ResolvedDestinationFolder
        {
            // The IUserVariables service is resolved anew on every read, and its ApplyVariables
            // result is returned for the raw DestinationFolder. The property is excluded from
            // JSON, so only the unresolved folder is saved.
            get => ServiceLocator.Instance.Resolve<IUserVariables>().ApplyVariables(DestinationFolder);
        }

        public  bool IsExtensionSupported(string ext)
        {
            // The extension is lowercased so that matching ignores case: ".M4B" becomes ".m4b" and
            // maps to M4A. The extension must include the leading dot. A null ext throws here, and
            // any extension not listed maps to Unknown.
            var type = ext.ToLowerInvariant() switch
            {
                ".mp3" => AudioFileTypes.MPEG,
                ".mpc" or ".mp+" => AudioFileTypes.MPEGPlus,
                ".mp4" => AudioFileTypes.AAC,
                ".m4a" or ".m4b" or ".m4p" => AudioFileTypes.M4A,
                ".fla" or ".flac" => AudioFileTypes.FLAC,
                ".wav" or ".wave" => AudioFileTypes.WAVE,
                ".wma" => AudioFileTypes.WMA,
                ".ogg" => AudioFileTypes.OggFlac,
                ".opus" => AudioFileTypes.Opus,
                ".wv" => AudioFileTypes.WavePack,
                ".ape" => AudioFileTypes.Monkey,
                ".aif" or ".aiff" => AudioFileTypes.AIFF,
                ".dsf" => AudioFileTypes.DSF,
                _ => AudioFileTypes.Unknown
            };

            // When SupportedFileFormats is null, setting is null and the method returns false. If
            // the list holds duplicate entries for one type, the first entry decides.
            var setting = SupportedFileFormats?.FirstOrDefault(x => x.AudioFileType == type);
            // The property pattern is false for both a null setting and an unchecked one. Unknown
            // types therefore pass only if the list itself contains a checked Unknown entry.
            return setting is { IsChecked: true };
        }
    }

    public static class DeviceSyncModelHelper
    {
        public static DeviceSyncModel GetDefault()
        {
            // Every listed format starts checked. The source is a single folder item, and
            // DestinationFormat is a path template whose placeholders are filled from track tags
            // elsewhere.
            return new DeviceSyncModel
            {
                DestinationFolder = @"d:\_synctest",
                SupportedFileFormats = new List<SelectedAudioType>
                {
                    new SelectedAudioType { AudioFileType = AudioFileTypes.AAC, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.FLAC, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.M4A, IsChecked = true },

                    new SelectedAudioType { AudioFileType = AudioFileTypes.MPEG, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.MPEGPlus, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Monkey, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.OggFlac, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.WAVE, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.WMA, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.WavePack, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.AIFF, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.DSF, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Opus, IsChecked = true },
                },
                SyncItems = new List<SyncItem>
                {
                    new SyncItem
                    {
                        SyncItemType = SyncItemType.Folder,
                        Path = @"d:\_syncsource",
                    }
                },
                DestinationFormat = @"{{releaseyear}}\{{albumartist}} - {{album}}{({totalcds} CD)}\{{track(2)}} - {{artist}} - {{title}}{[{subtitle}]} {({remix})}"
            };
        }
    }

    /// <summary>
    /// Derives from ViewModelBase so that UI checkboxes bound to IsChecked update when the value is
    /// set from code.
    /// </summary>
    public class SelectedAudioType : ViewModelBase
    {
        public AudioFileTypes AudioFileType { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {

                // The change event is raised on every set, even when the value is the same.
                _isChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// DisplayName is the enum member name. It is derived rather than stored, so it is left out
        /// of the JSON.
        /// </summary>
        [JsonIgnore]
        public string DisplayName => AudioFileType.ToString() ?? "";
    }
    /// <summary>
    /// Describes one source to sync. SyncItemType tells how Path is interpreted, for example Folder
    /// in the default settings.
    /// </summary>
    public class SyncItem
    {
        public SyncItemType SyncItemType { get; set; }
        public string? Path { get; set; }

        // Db
        public int DatabaseId { get; set; }

        public string? DisplayName { get; set; }
    }
}
