/*
 * Maps a template field name, compared in upper case, to the matching artist property and builds
 * its text through the inherited BuildField. Names not listed yield an empty string.
 */
using System;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.FieldParsers.Base;

namespace Lornevik.Feature.TagToFilename.FieldParsers
{
    public class NeonArtistFieldParser : FieldParserBase
    {
        public string ParseField(IField field, INeonArtist neonArtist)
        {
            // Reset on every call, so artist values are always built with the inherited
            // filename-character flag off.
            _replaceFilenameChars = false;
            switch (field.Name.ToUpper())
            {
                case "ARTIST": return BuildField(field, neonArtist.ArtistName);
                case "COUNTRY": return BuildField(field, neonArtist.Country);
                case "ARTIST-SO": return BuildField(field, neonArtist.ArtistSortOrder);
                // FORMED, DISBANDED, TOTALTRACKS and RATING use the BuildField overload with
                // false, as the album parser does for its year and count fields; RATING is cast to
                // int first.
                case "FORMED": return BuildField(field, neonArtist.Formed, false);
                case "DISBANDED": return BuildField(field, neonArtist.Disbanded, false);
                case "ARTISTURL": return BuildField(field, neonArtist.ArtistUrl);
                case "BORNED": return BuildField(field, neonArtist.BornName);
                case "ISARTIST": return BuildField(field, neonArtist.IsArtist.ToString());
                case "TOTALTRACKS": return BuildField(field, neonArtist.TotalItems, false);
                case "RATING": return BuildField(field, (int)neonArtist.Rating, false);
                case "RATING_TEXT": return BuildField(field, neonArtist.RatingText);
            }

            return string.Empty;
        }
    }
}
