/*
 * Supplies fixed artist-splitting settings from code rather than from storage.
 * LoadExtractArtistsCommandList pairs each separator spelling with the form it is written as, and
 * LoadExtractArtistsExcludeList gives names that contain such a separator but are never split.
 * Each call builds new lists, so a caller may change what it receives without affecting later
 * calls.
 */
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;

namespace Helium.Api.Models.V4.Settings
{
    /// <summary>
    /// How the API splits multi-artist names when it adds files: the separators and the names kept
    /// whole that the desktop program starts with (its files are not shared with the API).
    /// </summary>
    public class ExtractArtistSettings : IExtractArtistSettings
    {
        public List<ExtractArtistCommand> LoadExtractArtistsCommandList()
        {
            // Several spellings map to one form: "ft", "ft." and "featuring" all become "feat.",
            // and "+" becomes "and". Entries whose Replacement equals Original mark words that act
            // as separators as they stand, and multi-word entries such as "remixed by" are
            // included too.
            return new List<ExtractArtistCommand>
            {
                new ExtractArtistCommand { Original = "ft", Replacement = "feat." },
                new ExtractArtistCommand { Original = "ft.", Replacement = "feat." },
                new ExtractArtistCommand { Original = "feat", Replacement = "feat." },
                new ExtractArtistCommand { Original = "feat.", Replacement = "feat." },
                new ExtractArtistCommand { Original = "featuring", Replacement = "feat." },
                new ExtractArtistCommand { Original = "vs", Replacement = "vs." },
                new ExtractArtistCommand { Original = "vs.", Replacement = "vs." },
                new ExtractArtistCommand { Original = "pres", Replacement = "presents" },
                new ExtractArtistCommand { Original = "pres.", Replacement = "presents" },
                new ExtractArtistCommand { Original = "present", Replacement = "presents" },
                new ExtractArtistCommand { Original = "present.", Replacement = "presents" },
                new ExtractArtistCommand { Original = "presents", Replacement = "presents" },
                new ExtractArtistCommand { Original = "presents.", Replacement = "presents" },
                new ExtractArtistCommand { Original = "and", Replacement = "and" },
                new ExtractArtistCommand { Original = "&", Replacement = "&" },
                new ExtractArtistCommand { Original = "meets", Replacement = "meets" },
                new ExtractArtistCommand { Original = "joins", Replacement = "joins" },
                new ExtractArtistCommand { Original = "with", Replacement = "with" },
                new ExtractArtistCommand { Original = "mit", Replacement = "mit" },
                new ExtractArtistCommand { Original = "battles", Replacement = "battles" },
                new ExtractArtistCommand { Original = "aka", Replacement = "aka" },
                new ExtractArtistCommand { Original = "remixed by", Replacement = "remixed by" },
                new ExtractArtistCommand { Original = "presenting", Replacement = "presents" },
                new ExtractArtistCommand { Original = "+", Replacement = "and" },
                new ExtractArtistCommand { Original = "und", Replacement = "und" },
            };
        }

        public List<string> LoadExtractArtistsExcludeList()
        {
            // Both names contain "&", which is a separator in the command list, yet each stays one
            // artist.
            return new List<string>
            {
                "Aly & Fila",
                "Earth, Wind & Fire"
            };
        }
    }
}
