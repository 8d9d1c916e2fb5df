using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Helium.App.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.Converters;

/// <summary>
/// Holds a selected id shared across the whole app; it starts at 0 and nothing in these converters
/// reads or writes it.
/// </summary>
public static class LbStates
{
    public static int SelectedId { get; set; } = 0;
}

/// <summary>
/// Builds the artist or group description line. The converter parameter "prefix", "country" or
/// "suffix" returns one part only, and any other parameter returns the combined line without the
/// age.
/// </summary>
public class ArtistGroupTextConverter : IValueConverter
{
    public object Convert(object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (value is HeliumArtist artist)
        {
            // Determine if it's an artist or a group
            string status = artist.IsArtist ? TranslationHelper.GetString("Artist_ASUPPER", StringCasing.Normal) : TranslationHelper.GetString("Group_ASUPPER", StringCasing.Normal);

            // Get the "From" text
            string from = TranslationHelper.GetString("From", StringCasing.Normal).ToUpperInvariant();
            // Empty when there is no country, so that callers can skip the part together with its
            // leading space.
            string fromCountry = !string.IsNullOrEmpty(artist.Country) ? $"{from} {artist.Country.ToUpperInvariant()}" : string.Empty;

            // Format Formed and Disbanded dates
            string formedDate = FormatDateString(artist.Formed, artist.FormedDate, artist.IsArtist); // Birth or Formed date
            // For a person the two values are birth and death, and for a group they are founding
            // and break-up. Both go through the same formatter.
            string disbandedDate = FormatDateString(artist.Disbanded, artist.DisbandedDate, artist.IsArtist); // Death or Disbanded date

            // Pick the date labels depending on artist or group
            string formedLabel = artist.IsArtist ? TranslationHelper.GetString("Born_ASUPPER", StringCasing.Normal) : TranslationHelper.GetString("Formed_ASUPPER", StringCasing.Normal);
            string disbandedLabel = artist.IsArtist ? TranslationHelper.GetString("Died_ASUPPER", StringCasing.Normal) : TranslationHelper.GetString("Disbanded_ASUPPER", StringCasing.Normal);

            // Handle parameters for different parts of the string
            if (parameter is string type)
            {
                // Return the correct information based on the parameter
                if (type == "prefix")
                {
                    // The "prefix" part is never empty for an artist value.
                    return status; // "ARTIST" or "GROUP" part
                }

                if (type == "country")
                {
                    return fromCountry; // "FROM [COUNTRY]" part
                }

                if (type == "suffix")
                {
                    // Start building the suffix string
                    StringBuilder suffix = new StringBuilder();

                    // Add formed date (Birth or Formed)
                    if (!string.IsNullOrEmpty(formedDate))
                    {
                        // Each part begins with a space so that the suffix can follow the prefix
                        // and country directly, e.g. " BORN: 1970 DIED: 2016".
                        suffix.Append($" {formedLabel}: {formedDate}");
                    }

                    // Add disbanded date (Died or Disbanded)
                    if (!string.IsNullOrEmpty(disbandedDate))
                    {
                        suffix.Append($" {disbandedLabel}: {disbandedDate}");
                    }

                    // Add age if available
                    if (artist.CurrentAge != null)
                    {
                        // This is safe because the null check above guarantees a value.
                        int age = artist.CurrentAge.GetValueOrDefault();
                        // The deceased flag only chooses the label ("Aged" versus "Age"); the
                        // number comes from CurrentAge either way.
                        var ages = artist.IsDeceasedAge ? TranslationHelper.GetString("Aged_ASUPPER", StringCasing.Normal) : TranslationHelper.GetString("Age_ASUPPER", StringCasing.Normal);

                        // Age begins with a comma rather than a space, e.g. " BORN: 1950, AGE: 74
                        // YEARS".
                        suffix.Append($", {ages}: {age} {TranslationHelper.GetString("Years_ASUPPER", StringCasing.Normal)}");
                    }

                    // Return the constructed suffix string
                    return suffix.ToString();
                }
            }

            // If no parameter matches, return the full combined string
            StringBuilder stringBuilder = new StringBuilder();

            // Add status (ARTIST or GROUP)
            stringBuilder.Append(status);

            // Add country if it exists
            if (!string.IsNullOrEmpty(fromCountry))
            {
                stringBuilder.Append($" {fromCountry}");
            }

            // Add formed date (Birth or Formed)
            if (!string.IsNullOrEmpty(formedDate))
            {
                stringBuilder.Append($" {formedLabel}: {formedDate}");
            }

            // Add disbanded date (Died or Disbanded)
            if (!string.IsNullOrEmpty(disbandedDate))
            {
                stringBuilder.Append($" {disbandedLabel}: {disbandedDate}");
            }

            // Unlike "suffix", the combined line leaves out the age.
            return stringBuilder.ToString();
        }

        // A null value or a non-artist value gives an empty string, never null.
        return string.Empty; // Default return if value is not of expected type
    }

    public object ConvertBack(object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        throw new NotImplementedException(); // For two-way binding, not needed here
    }

    // Helper function to format dates
    private string FormatDateString(int formed,
     string formedDate,
     bool isArtist)
    {
        // A zero or negative year means no date is known, and the whole label is then dropped.
        if (formed <= 0)
        {
            return string.Empty; // No valid formed date
        }

        // If this is the group (not an artist), return only the year.
        if (!isArtist)
        {
            // Groups only ever show the year, even when a month and day are stored.
            return formed.ToString();
        }

        // If the formedDate is valid (non-empty and exactly 4 characters) for artists
        if (!string.IsNullOrEmpty(formedDate) && formedDate.Length == 4) // E.g., "1503"
        {
            // formedDate is read as MMDD, so "1503" gives month 15 and day 03. That month is
            // invalid, so the catch below falls back to the year.
            var monthString = formedDate.Substring(0, 2);
            var dayString = formedDate.Substring(2, 2);

            // Try parsing the month and day
            if (int.TryParse(monthString, out var month) && int.TryParse(dayString, out var day))
            {
                try
                {
                    DateTime resultDate = new DateTime(formed, month, day);
                    // The date is formatted with the current thread culture, not with the
                    // converter's culture argument.
                    return resultDate.ToShortDateString(); // Return formatted short date
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Invalid date, fall back to just the year
                    return formed.ToString();
                }
            }
        }

        // Default to year if no valid date info is found
        return formed.ToString();
    }
}
