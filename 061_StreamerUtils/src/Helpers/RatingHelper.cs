/*
 * Converts ratings to the 0–255 scale used with the Helium constants, where each half-star step is
 * about 25.5 units apart. UpsizeRating maps a 0–10 half-star count to its step value.
 * GetClosestRating snaps any byte to the nearest step. HALF_STEP (13) sets the cut-off below each
 * step.
 */
using System.Linq;

namespace Streamer.Utils.Helpers
{
    public class RatingHelper
    {
        private const int HELIUM_RATING_5 = 255;
        private const int HELIUM_RATING_4_5 = 230;
        private const int HELIUM_RATING_4 = 204;
        private const int HELIUM_RATING_3_5 = 179;
        private const int HELIUM_RATING_3 = 153;
        private const int HELIUM_RATING_2_5 = 128;
        private const int HELIUM_RATING_2 = 102;
        private const int HELIUM_RATING_1_5 = 77;
        private const int HELIUM_RATING_1 = 51;
        private const int HELIUM_RATING_0_5 = 26;
        private const int HELIUM_RATING_0 = 0;
        private const int HALF_STEP = 13;

        public static int UpsizeRating(int rating)
        {
            // Negative input is clamped to 0, but inputs above 10 match no case and are returned
            // unchanged, so 42 comes back as 42.
            if (rating < 0)
                rating = 0;

            // Helium takes ratings from 0-255
            switch (rating)
            {
                case 0: rating = 0; break;
                // Each unit of the 0–10 input is one half star: 5 maps to 128 (2.5 stars) and 10
                // maps to 255.
                case 1: rating = HELIUM_RATING_0_5; break;
                case 2: rating = HELIUM_RATING_1; break;
                case 3: rating = HELIUM_RATING_1_5; break;
                case 4: rating = HELIUM_RATING_2; break;
                case 5: rating = HELIUM_RATING_2_5; break;
                case 6: rating = HELIUM_RATING_3; break;
                case 7: rating = HELIUM_RATING_3_5; break;
                case 8: rating = HELIUM_RATING_4; break;
                case 9: rating = HELIUM_RATING_4_5; break;
                case 10: rating = HELIUM_RATING_5; break;
                default: break;
            }

            return rating;
        }

        public static byte GetClosestRating(byte rating)
        {
            byte x = (byte)0;

            // The branches are tested from highest to lowest, so the first threshold the value
            // exceeds wins. For example, 200 is not above 242 or 217 but is above 191, so it maps
            // to 204. A value exactly on a threshold, such as 191, goes to the lower step (179).
            if (rating > (HELIUM_RATING_5 - HALF_STEP))
                x = (byte)HELIUM_RATING_5;
            else if (rating > (HELIUM_RATING_4_5 - HALF_STEP))
                x = (byte)HELIUM_RATING_4_5;
            else if (rating > (HELIUM_RATING_4 - HALF_STEP))
                x = (byte)HELIUM_RATING_4;
            else if (rating > (HELIUM_RATING_3_5 - HALF_STEP))
                x = (byte)HELIUM_RATING_3_5;
            else if (rating > (HELIUM_RATING_3 - HALF_STEP))
                x = (byte)HELIUM_RATING_3;
            else if (rating > (HELIUM_RATING_2_5 - HALF_STEP))
                x = (byte)HELIUM_RATING_2_5;
            else if (rating > (HELIUM_RATING_2 - HALF_STEP))
                x = (byte)HELIUM_RATING_2;
            else if (rating > (HELIUM_RATING_1_5 - HALF_STEP))
                x = (byte)HELIUM_RATING_1_5;
            else if (rating > (HELIUM_RATING_1 - HALF_STEP))
                x = (byte)HELIUM_RATING_1;
            else if (rating > (HELIUM_RATING_0_5 - HALF_STEP))
                x = (byte)HELIUM_RATING_0_5;
            else if (rating > HELIUM_RATING_0)
                x = (byte)HELIUM_RATING_0;

            return x;
        }
    }
}
