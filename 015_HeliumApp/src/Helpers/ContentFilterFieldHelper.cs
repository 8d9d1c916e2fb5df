/*
 * Uses reflection to list the track properties that can be picked as fields, and reads their
 * values from a track by name. Public, readable, non-indexed properties of simple types are kept
 * unless excluded by name or prefix. A lazily built lookup backs both the sorted name list and
 * value reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Helium.App.Models.Types;

namespace Helium.App.Helpers
{
    public static class ContentFilterFieldHelper
    {
        /// <summary>
        /// Matching ignores case, so each entry removes its property whatever the casing.
        /// </summary>
        private static readonly HashSet<string> ExcludedFields = new(StringComparer.OrdinalIgnoreCase)
        {
            "AddedDate",
            "AlbumId",
            "AlbumItemType",
            "Bitrate",
            "BpmString",
            "BpmVis",
            "CurrentCdString",
            "CurrentTrackString",
            "DetailId",
            "Edited",
            "FavFilenameVis",
            "FavouriteFilename",
            "FavouriteOpacity",
            "FavVisibility",
            "FileTypeString",
            "FullCdString",
            "FullFilename",
            "GenreVis",
            "GetMultipleArtistString",
            "IgnoreChanges",
            "Index",
            "Iterator",
            "IsActive",
            "AcoustId",
            "ManualFilename",
            "ManuallyEnqueued",
            "MarkedForDelete",
            "MixMaster",
            "ObscureImage",
            "Obscure",
            "OrgYearString",
            "orgy_mmdd",
            "ParentCurrentTrack",
            "ParentDetailId",
            "PlayQueueIndex",
            "Quality",
            "QualityImage",
            "RatingImageString",
            "RatingImageVis",
            "Rating",
            "RecordingYearString",
            "recy_mmdd",
            "ReleaseTypeAsInt",
            "ReleaseTypeString",
            "ReleaseYearString",
            "rely_mmdd",
            "SampleRateText",
            "Songlength",
            "SongOffset",
            "Tags",
            "Temperature",
            "TemperatureAsInt",
            "TitleStringLastfm",
            "TitleString",
            "TotalTracksString",
            "TrackGain",
            "VbrCbr",
            "VisualPlayQueueIndex",
        };

        /// <summary>
        /// Any property whose name starts with one of these, ignoring case, is dropped as well.
        /// </summary>
        private static readonly string[] ExcludedPrefixes =
        {
            "Aggregated",
        };

        /// <summary>
        /// Keys are exact property names under the default case-sensitive comparer, so lookups by
        /// field name must match casing even though exclusion ignores it.
        /// </summary>
        private static readonly Lazy<Dictionary<string, PropertyInfo>> PropertiesByName = new(() =>
            typeof(HeliumTrack)
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead
                            && p.GetIndexParameters().Length == 0
                            && IsSupportedType(p.PropertyType)
                            && !IsExcluded(p.Name))
                .ToDictionary(p => p.Name, p => p));

        /// <summary>
        /// Initialising this during type setup forces the lazy lookup at that point, so the
        /// reflection runs once before any value read.
        /// </summary>
        public static IReadOnlyList<string> AvailableFields { get; } =
            PropertiesByName.Value.Keys
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToList();

        private static bool IsSupportedType(Type type)
        {
            // Nullable wrappers are unwrapped, so int? and DateTime? count the same as int and
            // DateTime.
            var t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsEnum
                   || t == typeof(string)
                   || t == typeof(int)
                   || t == typeof(long)
                   || t == typeof(double)
                   || t == typeof(float)
                   || t == typeof(decimal)
                   || t == typeof(bool)
                   || t == typeof(DateTime);
        }

        private static bool IsExcluded(string name)
        {
            if (ExcludedFields.Contains(name))
            {
                return true;
            }

            return ExcludedPrefixes.Any(prefix => name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

        public static string? GetValue(HeliumTrack? track, string fieldName)
        {
            var value = GetRawValue(track, fieldName);
            if (value == null)
            {
                return null;
            }

            // Dates use the current culture's general short pattern, and a default DateTime counts
            // as unset. For example, an int of zero gives "0", not null, while a whitespace-only
            // string gives null.
            var text = value is DateTime dt ? (dt == default ? null : dt.ToString("g")) : value.ToString();
            return string.IsNullOrWhiteSpace(text) ? null : text;
        }

        public static object? GetRawValue(HeliumTrack? track, string fieldName)
        {
            // A null track, an empty name and an unknown name all give null, the same as a
            // property whose value is null.
            if (track == null || string.IsNullOrEmpty(fieldName))
            {
                return null;
            }

            return PropertiesByName.Value.TryGetValue(fieldName, out var property)
                ? property.GetValue(track)
                : null;
        }

        /// <summary>
        /// Inserts a space before each capital that follows a lowercase letter or digit. For
        /// example, "TrackGain" becomes "Track Gain", but "BPMValue" stays unchanged. Null or empty
        /// input is returned as is.
        /// </summary>
        public static string GetDisplayName(string fieldName)
        {
            return string.IsNullOrEmpty(fieldName)
                ? fieldName
                : Regex.Replace(fieldName, @"(?<=[a-z0-9])(?=[A-Z])", " ");
        }
    }
}
