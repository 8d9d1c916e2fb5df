using System.Windows;
using System.Windows.Media;
using Helium.App.Helpers;

namespace Helium.App.Converters
{
    /// <summary>
    /// The conversions the compiled data templates call directly (in place of value converters).
    /// </summary>
    public static class ConverterHelpers
    {
        public static Visibility BoolToVis(bool value) => value ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The background of an album tile: the selected overlay brush while the tile is selected, else none.
        /// </summary>
        public static Brush AlbumItemBackground(bool isSelected) => isSelected ? StyleHelper.OverlayBrushSelected : Brushes.Transparent;

        /// <summary>
        /// "1 track" / "N tracks" in the active language, the tooltip of a track count.
        /// </summary>
        public static string TracksToText(int count) =>
            $"{count} {TranslationHelper.GetString(count == 1 ? "Track" : "Tracks", StringCasing.Lower)}";
    }
}
