/*
 * Built-in defaults for splitting strings that name several artists: a table mapping each
 * separator spelling to its normalized form, and a list of artist names that contain such
 * characters but should stay whole. Both properties are expression-bodied, so every read builds a
 * fresh list. A caller can change the list it gets without affecting later reads or other callers.
 */
using System.Collections.Generic;
using Helium.Abstractions.Models;

namespace Helium.Abstractions.Helpers
{
    public class DefaultData
    {
        #region Static Methods

        /// <summary>
        /// Each entry pairs a token as it may appear (Original) with the spelling to use
        /// (Replacement). For example, "ft", "ft.", "feat" and "featuring" all become "feat.",
        /// "pres", "present" and "presenting" become "presents", and "+" becomes "and". Many
        /// entries map to themselves, so the token is listed but its text is kept as is.
        /// </summary>
        public static List<ExtractArtistCommand> ExtractArtistCommands => new()
        {
            new ExtractArtistCommand
            {
                // Dotted and undotted forms are separate entries, and "remixed by" contains a
                // space, so each entry is an exact text rather than a pattern or a single word.
                Original = "ft",
                Replacement = "feat."
            },
            new ExtractArtistCommand
            {
                Original = "ft.",
                Replacement = "feat."
            },
            new ExtractArtistCommand
            {
                Original = "feat",
                Replacement = "feat."
            },
            new ExtractArtistCommand
            {
                Original = "feat.",
                Replacement = "feat."
            },
            new ExtractArtistCommand
            {
                Original = "featuring",
                Replacement = "feat."
            },
            new ExtractArtistCommand
            {
                Original = "vs",
                Replacement = "vs."
            },
            new ExtractArtistCommand
            {
                Original = "vs.",
                Replacement = "vs."
            },
            new ExtractArtistCommand
            {
                Original = "pres",
                Replacement = "presents"
            },
            new ExtractArtistCommand
            {
                Original = "pres.",
                Replacement = "presents"
            },
            new ExtractArtistCommand
            {
                Original = "present",
                Replacement = "presents"
            },
            new ExtractArtistCommand
            {
                Original = "present.",
                Replacement = "presents"
            },
            new ExtractArtistCommand
            {
                Original = "presents",
                Replacement = "presents"
            },
            new ExtractArtistCommand
            {
                Original = "presents.",
                Replacement = "presents"
            },
            new ExtractArtistCommand
            {
                Original = "and",
                Replacement = "and"
            },
            new ExtractArtistCommand
            {
                Original = "&",
                Replacement = "&"
            },
            new ExtractArtistCommand
            {
                Original = "meets",
                Replacement = "meets"
            },
            new ExtractArtistCommand
            {
                Original = "joins",
                Replacement = "joins"
            },
            new ExtractArtistCommand
            {
                Original = "with",
                Replacement = "with"
            },
            new ExtractArtistCommand
            {
                Original = "mit",
                Replacement = "mit"
            },
            new ExtractArtistCommand
            {
                Original = "battles",
                Replacement = "battles"
            },
            new ExtractArtistCommand
            {
                Original = "aka",
                Replacement = "aka"
            },
            new ExtractArtistCommand
            {
                Original = "remixed by",
                Replacement = "remixed by"
            },
            new ExtractArtistCommand
            {
                Original = "presenting",
                Replacement = "presents"
            },
            new ExtractArtistCommand
            {
                Original = "+",
                Replacement = "and"
            },
            new ExtractArtistCommand
            {
                Original = "und",
                Replacement = "und"
            },
            new ExtractArtistCommand
            {
                Original = ",",
                Replacement = ","
            }
        };

        /// <summary>
        /// Artist names that contain separator characters such as "&amp;" or ",", which also appear
        /// in the command table above.
        /// </summary>
        public static List<string> ExtractArtistExcludes => new()
        {
            "Aly & Fila",
            "Earth, Wind & Fire",
            "AC/DC"
        };

        #endregion
    }
}
