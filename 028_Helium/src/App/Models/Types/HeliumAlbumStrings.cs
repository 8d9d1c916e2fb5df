/*
 * Builds shared lookup tables once, in a static constructor. These are the favourite and rating
 * images for the theme in use at that moment, the rating image paths for both themes, and release
 * type names indexed by the enum's byte value. The theme is read only on first use, so a later
 * theme change does not rebuild these images.
 */
using ZalreLia.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using Helium.App.Models.Helpers;

namespace Helium.App.Models.Types
{
    public static class HeliumAlbumStrings
    {
        public static readonly string FavDark = "/ImagesDark/isfavr.png";
        public static readonly string NFavDark = "/ImagesDark/isnfav.png";
        public static readonly string FavLight = "/Images/isfavr.png";
        public static readonly string NFavLight = "/Images/isnfav.png";
        private static readonly ImageSource[] _favImages = new ImageSource[2];
        private static readonly ImageSource[] _ratingImages;
        
        public static readonly string[] LightThemeRating;
        public static readonly string[] DarkThemeRating;
        public static readonly string[] AudioFileTypeNames = Enum.GetNames(typeof(AudioFileTypes));
        public static readonly string[] ReleaseTypeStrings;
        public static readonly string[] ReleaseTypeStringsUpper;

        /// <summary>
        /// Valid ratings are 0 to 10; any other value throws IndexOutOfRangeException.
        /// </summary>
        public static ImageSource RatingImage(int rating) => _ratingImages[rating];

        static HeliumAlbumStrings()
        {
            var favouriteImages = new List<string>();
            // Slot 0 ends up holding the not-favourite image and slot 1 the favourite image.
            if (HeliumGlobal.Instance.UseLightTheme)
            {
                favouriteImages.Add("/Images/isnfav.png");
                favouriteImages.Add("/Images/isfavr.png");
            }
            else
            {
                favouriteImages.Add("/ImagesDark/isnfav.png");
                favouriteImages.Add("/ImagesDark/isfavr.png");
            }

            _favImages[0] = new System.Windows.Media.Imaging.BitmapImage(new Uri(favouriteImages[0], UriKind.Relative));
            _favImages[1] = new System.Windows.Media.Imaging.BitmapImage(new Uri(favouriteImages[1], UriKind.Relative));

            LightThemeRating = new string[11];
            DarkThemeRating = new string[11];

            for (int i = 0; i <= 10; i++)
            {
                // Four-digit padding turns rating 7 into a0007.png.
                DarkThemeRating[i] = $"/Images/a{i:D4}.png";
                LightThemeRating[i] = $"/ImagesDark/a{i:D4}.png";
            }

            _ratingImages = new System.Windows.Media.ImageSource[11];

            // This loop must run after the path arrays are filled, because it reads them.
            for (int i = 0; i < LightThemeRating.Length; i++)
            {
                var path = HeliumGlobal.Instance.UseLightTheme ? LightThemeRating[i] : DarkThemeRating[i];
                _ratingImages[i] = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.Relative));
            }

            var vals = (ReleaseTypes[])Enum.GetValues(typeof(ReleaseTypes));

            // The tables are sized by the largest enum value, not by the number of values. For
            // example, values 0, 1 and 5 give length 6, and slots 2 to 4 stay null.
            int max = vals.Max(v => (byte)v);
            ReleaseTypeStrings = new string[max + 1];
            ReleaseTypeStringsUpper = new string[max + 1];

            foreach (var v in vals)
            {
                // A null name becomes an empty string, so the upper-case call cannot fail.
                var s = TalrofenHelpers.ReleaseTypeToString(v) ?? string.Empty;
                ReleaseTypeStrings[(byte)v] = s;
                ReleaseTypeStringsUpper[(byte)v] = s.ToUpperInvariant();
            }
        }
    }
}
