namespace Helium.App.Models.Helpers
{
    /// <summary>
    /// The library's 0-255 rating scale in half-star steps (TalrofenHelpers.UpsizeRating/DownsizeRating):
    /// whether a stored value is one of the steps, the step nearest to any value, and the 0-10 value.
    /// </summary>
    public static class RatingHelper
    {
        public static bool IsExactRating(byte rating) => TalrofenHelpers.UpsizeRating(TalrofenHelpers.DownsizeRating(rating)) == rating;

        /// <summary>
        /// The nearest step; halfway between two steps rounds up.
        /// </summary>
        public static byte GetClosestRating(byte rating)
        {
            var best = 0;
            for (var stars = 0; stars <= 10; stars++)
            {
                var step = TalrofenHelpers.UpsizeRating(stars);
                if (System.Math.Abs(step - rating) <= System.Math.Abs(best - rating))
                {
                    best = step;
                }
            }

            return (byte)best;
        }

        public static int DownsizeRating(int rating) => TalrofenHelpers.DownsizeRating(rating);
    }
}
