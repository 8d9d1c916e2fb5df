/*
 * Converts a rating stored on a 0 to 255 scale into text on a half-step scale, either as a decimal
 * or as a whole count of half steps.
 */
namespace Helium.TagToString.Helpers
{
    public static class RatingHelpers 
    {
        #region Private Helpers

        private const int HELIUM_RATING_5   = 255;
        private const int HELIUM_RATING_4_5 = 229;
        private const int HELIUM_RATING_4   = 204;
        private const int HELIUM_RATING_3_5 = 178;
        private const int HELIUM_RATING_3   = 153;
        private const int HELIUM_RATING_2_5 = 127;
        private const int HELIUM_RATING_2   = 102;
        private const int HELIUM_RATING_1_5 = 76;
        private const int HELIUM_RATING_1   = 51;
        private const int HELIUM_RATING_0_5 = 25;
        private const int HELIUM_RATING_0   = 0;

        /// <summary>
        /// Only the eleven exact values listed map to 0 through 10; anything in between, such as
        /// 200, falls to the default and gives 0.
        /// </summary>
        private static double DownsizeRating(int rating)
        {
            switch (rating)
            {
                case HELIUM_RATING_0:   return 0;
                case HELIUM_RATING_0_5: return 1;
                case HELIUM_RATING_1:   return 2;
                case HELIUM_RATING_1_5: return 3;
                case HELIUM_RATING_2:   return 4;
                case HELIUM_RATING_2_5: return 5;
                case HELIUM_RATING_3:   return 6;
                case HELIUM_RATING_3_5: return 7;
                case HELIUM_RATING_4:   return 8;
                case HELIUM_RATING_4_5: return 9;
                case HELIUM_RATING_5:   return 10;
                default:                return 0;
            }
        }

        /// <summary>
        /// With scale, the step count is halved and shown with one decimal: 229 gives 9, then 4.5,
        /// then "4.5". Without scale, the step count itself is shown, so 229 gives "9". The N1
        /// format follows the current culture, so the decimal separator may be a comma.
        /// </summary>
        private static string RatingToString(int rating, bool scale = true)
        {
            double dRating = DownsizeRating(rating);

            if (scale)
            {
                dRating /= 2;
                return string.Format("{0:N1}", dRating);
            }
            
            return ((int)(dRating)).ToString();
        }

        #endregion

        #region Public Members

        public static string RatingText(int rating)
        {
            return RatingToString(rating);
        }

        public static string RatingTextInt(int rating)
        {
            return RatingToString(rating, false);
        }

        #endregion
    }
}
