/*
 * Converts ratings onto a 0–255 scale in half-star steps. UpsizeRating maps a 0–10 scale (one unit
 * per half star) onto that scale, and GetClosestRating snaps any byte to the nearest half-star
 * value.
 */
namespace Helium.Api.Utils.Helpers;

public class RatingHelper {
  #region Constants

  /// <summary>
  /// Byte values for each half star from 5 down to 0, about 25.5 apart; HALF_STEP is roughly half
  /// that gap and serves as the rounding margin.
  /// </summary>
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

  #endregion

  #region Static Methods

  /// <summary>
  /// Negatives become 0, 0–10 map to the constants (7 gives 179), and values above 10 fall to the
  /// default case and return unchanged.
  /// </summary>
  public static int UpsizeRating(int rating) {
    if (rating < 0) {
      rating = 0;
    }

    switch (rating) {
      default: {
        break;
      }

      case 0: {
        rating = 0;
        break;
      }

      case 1: {
        rating = HELIUM_RATING_0_5;
        break;
      }

      case 2: {
        rating = HELIUM_RATING_1;
        break;
      }

      case 3: {
        rating = HELIUM_RATING_1_5;
        break;
      }

      case 4: {
        rating = HELIUM_RATING_2;
        break;
      }

      case 5: {
        rating = HELIUM_RATING_2_5;
        break;
      }

      case 6: {
        rating = HELIUM_RATING_3;
        break;
      }

      case 7: {
        rating = HELIUM_RATING_3_5;
        break;
      }

      case 8: {
        rating = HELIUM_RATING_4;
        break;
      }

      case 9: {
        rating = HELIUM_RATING_4_5;
        break;
      }

      case 10: {
        rating = HELIUM_RATING_5;
        break;
      }
    }

    return rating;
  }

  /// <summary>
  /// Each threshold is a half-star value minus 13, so anything above it rounds up to that value.
  /// For example, 200 exceeds 191 and gives 204, while 190 exceeds only 166 and gives 179. Values
  /// up to 13 give 0, and 14 gives 26.
  /// </summary>
  public static byte GetClosestRating(byte rating) {
    byte ratingToReturn = 0;
    if (rating > 255 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_5;
    } else if (rating > 230 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_4_5;
    } else if (rating > 204 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_4;
    } else if (rating > 179 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_3_5;
    } else if (rating > 153 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_3;
    } else if (rating > 128 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_2_5;
    } else if (rating > 102 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_2;
    } else if (rating > 77 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_1_5;
    } else if (rating > 51 - HALF_STEP) {
      ratingToReturn = HELIUM_RATING_1;
    } else if (rating > HALF_STEP) {
      ratingToReturn = HELIUM_RATING_0_5;
    } else if (rating > 0) {
      ratingToReturn = 0;
    }

    return ratingToReturn;
  }

  #endregion
}
