// Stand-in for Telerik UI for WPF: the members the Streamer launcher (059) uses that the rest of the stand-in
// does not hold, Windows11Palette (its preset, accent, font family and size). Like the other palettes it holds the
// values the code sets and applies none of them: the stand-in draws with WPF's own styles.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>The colours and font of the Windows11 theme.</summary>
    public class Windows11Palette
    {
        public enum ColorVariation
        {
            Light,
            Dark
        }

        public static Windows11Palette Palette { get; } = new Windows11Palette();

        public ColorVariation Variation { get; private set; }

        public bool UseSystemAccentColor { get; set; }

        public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");

        public double FontSize { get; set; } = 14;

        /// <summary>Selects the light or dark variation.</summary>
        public static void LoadPreset(ColorVariation variation)
        {
            Palette.Variation = variation;
        }
    }
}
