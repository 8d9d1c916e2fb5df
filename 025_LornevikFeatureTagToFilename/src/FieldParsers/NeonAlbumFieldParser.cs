/*
 * Turns one parsed template field into text taken from an album. ParseField picks the album value
 * by field name and hands it to the inherited BuildField, formatting durations, release types and
 * dates first. An unknown field name yields an empty string, so that placeholder disappears from
 * the output.
 */
using System;
using System.Globalization;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Interfaces.TagToFilename;
using Lornevik.Feature.TagToFilename.FieldParsers.Base;

namespace Lornevik.Feature.TagToFilename.FieldParsers
{
    public class NeonAlbumFieldParser : FieldParserBase
    {

        /// <summary>
        /// Splits a number of seconds into zero-padded parts. Example: 3725 with includeHour gives
        /// 1 hour, leaving 125, then 2 minutes and 5 seconds, for "01:02:05". Without the hour, the
        /// same value gives 62 minutes and 5 seconds, "62:05", because minutes are not capped at
        /// 59.
        /// </summary>
        private static string FormatTime(int time, bool includeHour)
        {
            if (includeHour)
            {
                var hours = time / 3600;
                time -= hours * 3600;
                var minutes = time / 60;
                time -= minutes * 60;
                var seconds = time;
                return $"{hours:00}:{minutes:00}:{seconds:00}";
            }
            var mins = time / 60;
            time -= mins * 60;
            var secs = time;
            return $"{mins:00}:{secs:00}";
        }

        /// <summary>
        /// Lowercases first because TextInfo.ToTitleCase leaves all-capital words as they are;
        /// "LIVE ALBUM" therefore becomes "Live Album". Casing rules follow the current culture.
        /// </summary>
        public static string ToTitleCase(string str)
        {
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower());
        }

        public string ParseField(IField field, INeonAlbum neonAlbum, IAlbumCollectionsHelper albumCollectionsHelper)
        {
            // Set to false at the start of every call, before any BuildField, so the flag
            // inherited from FieldParserBase never carries another value into album fields.
            _replaceFilenameChars = false;
            // Upper-casing the name makes field names case-insensitive. ARTIST resolves to the
            // album artist, and RELEASEYEAR and YEAR share one case.
            switch (field.Name.ToUpper())
            {
                case "ALBUM": return BuildField(field, neonAlbum.AlbumName);
                case "ALBUMARTIST": return BuildField(field, neonAlbum.AlbumArtist);
                case "ALBUM-SO": return BuildField(field, neonAlbum.AlbumSortOrder);
                case "ALBUMSUBTITLE": return BuildField(field, neonAlbum.AlbumSubtitle);
                case "ALBUMVERSION": return BuildField(field, neonAlbum.AlbumVersion);
                case "ARTIST": return BuildField(field, neonAlbum.AlbumArtist);
                case "LABEL": return BuildField(field, neonAlbum.AlbumLabel);
                case "RATING_TEXT": return BuildField(field, neonAlbum.RatingText);
                case "RATING": return BuildField(field, (int)neonAlbum.Rating, false);
                case "TOTALCDS": return BuildField(field, neonAlbum.TotalCds, false);
                case "RELEASEYEAR":
                case "YEAR": return BuildField(field, neonAlbum.ReleaseYear, false);
                case "RECORDINGYEAR": return BuildField(field, neonAlbum.RecordingYear, false);
                case "RELEASETYPE": return BuildField(field, ToTitleCase(neonAlbum.ReleaseTypeString));
                case "TOTALTRACKS": return BuildField(field, neonAlbum.TotalItems, false);
                case "TOTALLENGTH": return BuildField(field, FormatTime(neonAlbum.TotalLength, true));
                case "PARTOFSERIES": return BuildField(field, neonAlbum.PartOfSeries);
                case "ADDEDDATE": return BuildField(field, neonAlbum.AddedDate.ToShortDateString());
                case "ALBUMCOLLECTIONS": return BuildField(field, albumCollectionsHelper.GetContainedAlbumCollections(neonAlbum.AlbumId));
            }

            return string.Empty;
        }
    }
}
