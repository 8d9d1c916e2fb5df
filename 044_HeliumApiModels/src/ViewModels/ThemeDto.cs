/*
 * Describes a display theme as init-only strings plus a light flag, set once through an object
 * initializer.
 */
namespace Helium.Api.Models.ViewModels
{
    public class ThemeDto
    {
        public string Key { get; init; } = string.Empty;
        public string Title { get; init; } = string.Empty;
        /// <summary>
        /// Key and Title default to empty and the six background and accent colors to fixed hex
        /// codes; the remaining strings default to null unless set.
        /// </summary>
        public string MainBg { get; init; } = "#1E1E1E";
        public string PrimaryBg { get; init; } = "#252526";
        public string AlternativeBg { get; init; } = "#252526";
        public string LsbBg { get; init; } = "#232324";
        public string PrimaryAccent { get; init; } = "#C131A3";
        public string SecondaryAccent { get; init; } = "#3399FF";
        public bool IsLight { get; init; }
        public string ThumbnailBottomBg { get; init; }
        public string TelerikMain { get; init; }
        public string TelerikMouseOver { get; init; }
        public string TelerikBasic { get; init; }
        public string TelerikComplementary { get; init; }
        public string TelerikStrong { get; init; }
        public string TelerikAccentMain { get; init; }
    }
}
