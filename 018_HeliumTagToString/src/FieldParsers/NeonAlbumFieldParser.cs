/*
 * Turns one template field into text for an album record, matching the field name without regard
 * to case and passing the chosen album value to BuildField from the base class. Besides the
 * album's own properties, it can report the collections the album belongs to through the supplied
 * helper, and audio figures carried in the extra-data object. Two static helpers format a length
 * in seconds as a clock string and recase release-type text. NeonAlbumTemplateStringParser makes
 * one instance per Parse call and calls ParseField for each placeholder.
 */
using System.Globalization;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.FieldParsers.Base;

namespace Helium.TagToString.FieldParsers
{
    public class NeonAlbumFieldParser : FieldParserBase
    {
        /// <summary>
        /// Splits a count of seconds into hours, minutes and seconds by integer division. For
        /// example, 3725 with includeHour gives "01:02:05", and without hours gives "62:05", since
        /// minutes are then not capped at 59. The "00" format pads to at least two digits but does
        /// not cut longer values.
        /// </summary>
        private static string FormatTime(int time, bool includeHour)
        {
            string result;
            int hr, min, sec;
            if (includeHour)
            {
                hr = time / 3600;
                time -= (hr * 3600);
                min = time / 60;
                time -= (min * 60);
                sec = time;
                result = string.Format("{0:00}:{1:00}:{2:00}", hr, min, sec);
            }
            else
            {
                min = time / 60;
                time -= (min * 60);
                sec = time;
                result = string.Format("{0:00}:{1:00}", min, sec);
            }
            return result;
        }

        public static string ToTitleCase(string str)
        {
            // Lower-casing first is needed because TextInfo.ToTitleCase leaves all-capital words
            // untouched; with it, "LIVE ALBUM" becomes "Live Album". Casing follows the current
            // culture, and a null str throws.
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower());
        }

        public string ParseField(IField field, INeonAlbum neonAlbum, IAlbumCollectionsHelper albumCollectionsHelper, TagToStringExtraData extraData)
        {
            // The base-class flag is cleared on every call, so each album value reaches BuildField
            // with _replaceFilenameChars off.
            _replaceFilenameChars = false;
			
            switch (field.Name.ToUpper())
            {
                case "ALBUM":
                    return BuildField(field, neonAlbum.AlbumName);
                case "ALBUMARTIST":
                    return BuildField(field, neonAlbum.AlbumArtist);
                case "ALBUM-SO":
                    return BuildField(field, neonAlbum.AlbumSortOrder);
                case "ALBUMSUBTITLE":
                    return BuildField(field, neonAlbum.AlbumSubtitle);
                case "ALBUMVERSION":
                    return BuildField(field, neonAlbum.AlbumVersion);
                case "ARTIST":
                    // ARTIST and ALBUMARTIST both give AlbumArtist.
                    return BuildField(field, neonAlbum.AlbumArtist);
                case "LABEL":
                    return BuildField(field, neonAlbum.AlbumLabel);
                case "RATING_TEXT":
                    return BuildField(field, neonAlbum.RatingText);
                case "RATING":
                    // RATING and RATING_INTEGER both give the rating cast to int, while
                    // RATING_TEXT uses the album's own RatingText.
                    return BuildField(field, (int)neonAlbum.Rating);
                case "RATING_INTEGER":
                    return BuildField(field, (int)neonAlbum.Rating);
                case "TOTALCDS":
                    return BuildField(field, neonAlbum.TotalCds);

                case "RELEASEYEAR":
                // RELEASEYEAR and YEAR share one case by falling through.
                case "YEAR":
                    return BuildField(field, neonAlbum.ReleaseYear);
                case "RECORDINGYEAR":
                    return BuildField(field, neonAlbum.RecordingYear);

                case "RELEASETYPE":
                    return BuildField(field, ToTitleCase(neonAlbum.ReleaseTypeString));
                case "TOTALTRACKS":
                    return BuildField(field, neonAlbum.TotalItems);
                case "TOTALLENGTH":
                    return BuildField(field, FormatTime(neonAlbum.TotalLength, true));
                case "PARTOFSERIES":
                    return BuildField(field, neonAlbum.PartOfSeries);
                case "ADDEDDATE":
                    // Any exception while reading or formatting AddedDate gives an empty string
                    // instead of failing the whole template.
                    try
                    {
                        return BuildField(field, neonAlbum.AddedDate.ToShortDateString());
                    }
                    catch
                    {
                        return string.Empty;
                    }
				case "ALBUMCOLLECTIONS":
					// Collections are looked up through the helper by AlbumId, so this case needs
					// a non-null helper.
					return BuildField(field, albumCollectionsHelper.GetContainedAlbumCollections(neonAlbum.AlbumId));
                case "ALBUM_PATH":
                    return BuildField(field, neonAlbum.AlbumPath);
                case "ITEMTYPE":
                    return BuildField(field, neonAlbum.ItemTypeString);
                
                    // extra data parameters
                case "BITRATE":
                    // These three names read extraData instead of the album, so extraData must be
                    // non-null whenever a template asks for them.
                    return BuildField(field, extraData.Bitrate);
                case "FREQUENCY":
                    return BuildField(field, extraData.SampleRate);
                case "BPS":
                    return BuildField(field, extraData.BitsPerSecond);
                default:
                    return string.Empty;
            }
        }
    }
}
