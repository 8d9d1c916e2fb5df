using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using ZalreLia.Abstractions.Types;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DeviceSync
{
    /// <summary>
    /// Sync settings stored as JSON. Every property not marked JsonIgnore is written out.
    /// </summary>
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
            // Computed on every read so that user variables are applied to the stored folder each
            // time. It is kept out of JSON so that only the unresolved folder is saved.
            get => ServiceLocator.Instance.Resolve<IUserVariables>().ApplyVariables(DestinationFolder);
        }

        public  bool IsExtensionSupported(string ext)
        {
            // The comparison ignores case, so ".FLAC" and ".flac" map to the same type. An
            // unlisted extension maps to Unknown, and that is supported only if the list contains
            // an Unknown entry that is checked.
            var type = ext.ToLowerInvariant() switch
            {
                ".mp3" => AudioFileTypes.Mp3,
                ".mpc" or ".mp+" => AudioFileTypes.MultiPackPlus,
                ".mp4" => AudioFileTypes.Mpeg4,
                ".m4a" or ".m4b" or ".m4p" => AudioFileTypes.MpegAlac,
                ".fla" or ".flac" => AudioFileTypes.Flac,
                ".wav" or ".wave" => AudioFileTypes.Wav,
                ".wma" => AudioFileTypes.Wmv,
                ".ogg" => AudioFileTypes.OggFlac,
                ".opus" => AudioFileTypes.Opus,
                ".wv" => AudioFileTypes.Wavpack,
                ".ape" => AudioFileTypes.Ape,
                ".aif" or ".aiff" => AudioFileTypes.Aiff,
                ".dsf" => AudioFileTypes.Dsf,
                _ => AudioFileTypes.Unknown
            };

            // A file type is supported only if it has an entry in the list that is checked. A null
            // list, a missing entry, or an unchecked entry all count as unsupported.
            var setting = SupportedFileFormats?.FirstOrDefault(x => x.AudioFileType == type);
            return setting is { IsChecked: true };
        }
    }

    public static class DeviceSyncModelHelper
    {
        /// <summary>
        /// Returns a new instance on every call, so callers can change the result without touching
        /// anything shared. Every listed format starts checked.
        /// </summary>
        public static DeviceSyncModel GetDefault()
        {
            return new DeviceSyncModel
            {
                DestinationFolder = @"d:\_synctest",
                SupportedFileFormats = new List<SelectedAudioType>
                {
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Mpeg4, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Flac, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.MpegAlac, IsChecked = true },

                    new SelectedAudioType { AudioFileType = AudioFileTypes.Mp3, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.MultiPackPlus, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Ape, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.OggFlac, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Wav, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Wmv, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Wavpack, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Aiff, IsChecked = true },
                    new SelectedAudioType { AudioFileType = AudioFileTypes.Dsf, IsChecked = true },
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

    public class SelectedAudioType : ViewModelBase
    {
        public AudioFileTypes AudioFileType { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {

                _isChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }

        [JsonIgnore]
        public string DisplayName => AudioFileType.ToString() ?? "";
    }
    /// <summary>
    /// One source entry for the sync. SyncItemType decides whether Path or DatabaseId identifies
    /// the source.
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
