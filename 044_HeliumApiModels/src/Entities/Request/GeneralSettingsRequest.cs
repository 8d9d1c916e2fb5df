/*
 * Submits general settings: language, theme and thumbnail size as selected OptionItems, a
 * small-navbar switch, and switches for automatic BPM, temperature and key calculation and for
 * artist info and lyrics downloads.
 */
using Helium.Api.Models.ViewModels.Partials;

namespace Helium.Api.Models.Entities.Request
{
	public class GeneralSettingsRequest
	{
		public OptionItem SelectedLanguage { get; set; }
		public OptionItem SelectedTheme { get; set; }
		public OptionItem SelectedThumbnailSize { get; set; }
		public bool UseSmallNavBar { get; set; }
		public bool AutoCalculateBpm { get; set; }
		public bool AutoCalculateTemperature { get; set; }
		public bool AutoCalculateKey { get; set; }
		public bool AutoDownloadArtistInfo { get; set; }
		public bool AutoDownloadLyrics { get; set; }

	}
}
