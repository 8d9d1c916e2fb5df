/*
 * Option lists for languages, themes and thumbnail sizes, each OptionItem carrying a Selected
 * flag, plus small-nav-bar and automatic BPM switches.
 */
using System.Collections.Generic;
using Helium.Api.Models.V4.ViewModels.Partials;

namespace Helium.Api.Models.V4.ViewModels
{
    public class GeneralSettingsViewModel
    {
        public ICollection<OptionItem> Languages { get; set; }

        public ICollection<OptionItem> Themes { get; set; }

        public ICollection<OptionItem> ThumbnailSizes { get; set; }

        public bool UseSmallNavBar { get; set; }

        public bool AutoCalculateBpm { get; set; }
    }
}
