/*
 * Converts ratings between scales where 255 is the top. Stored ratings are rounded to half steps
 * of 51, and 0–10 values are spread over 0–255. The file also holds the picture extensions used
 * for image searches.
 */
using System;
using System.Collections.Generic;

namespace Helium.Dal.Core.Helpers
{
    public class HeliumHelpers
    {
        /// <summary>
        ///     All The Valid files we use for Image Searching
        /// </summary>
        public static List<string> AllPictureFilesFilterList = new List<string>()
        {
            ".png",
            ".jpg",
            ".jpeg"
        };

        /// <summary>
        /// Rounds to the nearest half step of 51, treating fractions of 0.25 or more as a half and
        /// 0.75 or more as a whole. For example, 100 gives 1.96, which becomes 2 and returns 102.
        /// 70 gives 1.37, which becomes 1.5 and returns 76. 300 gives 5.88, which becomes 6, is
        /// capped at 5 and returns 255.
        /// </summary>
        public static int GetAlbumRating(int rating)
        {
            double r = rating;
            r /= 51;
            byte i = (byte) Math.Truncate(r);
            double t = r - ((int) r);
            if ((t >= 0.25) && (t < 0.75))
            {
                r = i + 0.5;
            }
            else if (t >= 0.75)
            {
                r = i + 1;
            }
            else
            {
                r = i;
            }
            if (r > 5)
            {
                r = 5;
            }
            return (int) Math.Truncate(r*51);
        }

        public static int UpsizeObscure(int obscure)
        {
            // Each step n from 1 to 10 maps to n × 25.5 with the fraction dropped, so 3 gives 76.
            // Any other value gives 0.
            switch (obscure)
            {
                case 1:
                    return 25;
                case 2:
                    return 51;
                case 3:
                    return 76;
                case 4:
                    return 102;
                case 5:
                    return 127;
                case 6:
                    return 153;
                case 7:
                    return 178;
                case 8:
                    return 204;
                case 9:
                    return 229;
                case 10:
                    return 255;
                default:
                    return 0;
            }
        }

        public static int UpsizeRating(int rating)
        {
            // Uses the same n × 25.5 table as `UpsizeObscure`, with an explicit case for 0. Values
            // outside 0–10 also give 0.
            switch (rating)
            {
                case 0:
                    return 0;
                case 1:
                    return 25;
                case 2:
                    return 51;
                case 3:
                    return 76;
                case 4:
                    return 102;
                case 5:
                    return 127;
                case 6:
                    return 153;
                case 7:
                    return 178;
                case 8:
                    return 204;
                case 9:
                    return 229;
                case 10:
                    return 255;
                default:
                    return 0;
            }
        }
    }
}
