/*
 * Turns one template field into text for an artist record, matching the field name without regard
 * to case and passing the chosen artist value to BuildField from the base class; unknown names
 * give an empty string. NeonArtistTemplateStringParser makes one instance per Parse call.
 */
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.FieldParsers.Base;

namespace Helium.TagToString.FieldParsers
{
    public class NeonArtistFieldParser : FieldParserBase
    {
        public string ParseField(IField field, INeonArtist neonArtist)
        {
            // Cleared on every call, so artist values reach BuildField with the base-class
            // _replaceFilenameChars flag off.
            _replaceFilenameChars = false;
			
            switch (field.Name.ToUpper())
            {
                case "ARTIST":
                    return BuildField(field, neonArtist.ArtistName);
                case "COUNTRY":
                    return BuildField(field, neonArtist.Country);

                case "ARTIST-SO":
                    return BuildField(field, neonArtist.ArtistSortOrder);
                case "FORMED":
                    return BuildField(field, neonArtist.Formed);
                case "DISBANDED":
                    return BuildField(field, neonArtist.Disbanded);
                case "ARTISTURL":
                    return BuildField(field, neonArtist.ArtistUrl);
                case "BORNED":
                    return BuildField(field, neonArtist.BornName);
                case "ISARTIST":
                    // The boolean is passed as its ToString text, "True" or "False".
                    return BuildField(field, neonArtist.IsArtist.ToString());
                case "TOTALTRACKS":
                    return BuildField(field, neonArtist.TotalItems);
                case "RATING":
                    // RATING and RATING_INTEGER both give the rating cast to int, while
                    // RATING_TEXT uses the artist's own RatingText.
                    return BuildField(field, (int)neonArtist.Rating);
                case "RATING_INTEGER":
                    return BuildField(field, (int)neonArtist.Rating);
                case "RATING_TEXT":
                    return BuildField(field, neonArtist.RatingText);
                default:
                    return string.Empty;
            }
        }
    }
}
