/*
 * Holds the general settings screen: language, theme and thumbnail size choices as option items,
 * plus on and off switches for the small navigation bar and for automatic tag calculation and
 * downloads.
 */
using System.Collections.Generic;
using Helium.Api.Models.ViewModels.Partials;

namespace Helium.Api.Models.ViewModels
{
    public class GeneralSettingsViewModel
    {
        public ICollection<OptionItem> Languages { get; set; }
        public ICollection<OptionItem> Themes { get; set; }
        public ICollection<OptionItem> ThumbnailSizes { get; set; }
        public bool UseSmallNavBar { get; set; }
        public bool AutoCalculateBpm { get; set; }
        public bool AutoCalculateTemperature { get; set; }
        public bool AutoCalculateKey { get; set; } 
        public bool AutoDownloadArtistInfo { get; set; }
        public bool AutoDownloadLyrics { get; set; }
    }
}
