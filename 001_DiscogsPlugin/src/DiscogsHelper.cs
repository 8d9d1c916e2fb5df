/*
 * Static helpers shared by the Discogs services. They build search URLs with encoded parameters
 * and a page number, normalize artist names, and split track positions into disc and track
 * numbers. They also format list and detail text, load settings from discogs.json, list release
 * images and read disc numbers from track-list headings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using BrateRix.Abstractions.Helpers;

namespace DiscogsPlugin
{
    public static class DiscogsHelper
    {
        /// <summary>
        /// ["a", "b"] gives "a,b" and an empty list gives ""; entries are not escaped, so a comma
        /// inside an entry is kept as is.
        /// </summary>
        public static string GenericListToCsv(List<string> list)
        {
            var res = new System.Text.StringBuilder();
            foreach (var entry in list)
            {
                res.Append(entry);
                res.Append(",");
            }
            if (res.Length > 0)
            {
                res.Length--; // remove trail ','
            }
            return res.ToString();
        }
        public static void ParseTrackAndCd(string trackNumber, out int currentCd, out int currentTrack)
        {
            // Special logic to parse tracknumber, we could have a simple format [x] or
            // a composite one
            if (trackNumber.Contains('-'))
            {
                ParseTrackUsingSeparator(trackNumber, "-", out currentCd, out currentTrack);
            }
            else if (trackNumber.Contains('.'))
            {
                ParseTrackUsingSeparator(trackNumber, ".", out currentCd, out currentTrack);
            }
            else
            {
                currentTrack = TypeConverter.StrToIntDef(trackNumber, -1);
                currentCd = -1;
            }
        }
        private static void ParseTrackUsingSeparator(string trackNumber, string separator, out int currentCd, out int currentTrack)
        {
            // Only the first separator counts, so "1-2-3" gives a disc string "1" and a track
            // string "2-3". A separator at position 0 still yields a one-character disc string,
            // and the track start is recomputed from the real separator position.
            int index = trackNumber.IndexOf(separator, StringComparison.Ordinal);
            if (index < 1)
            {
                index = 1;
            }
            string cdString = trackNumber.Substring(0, index);
            currentCd = TypeConverter.StrToIntDef(cdString, -1);
            index = trackNumber.IndexOf(separator, StringComparison.Ordinal) + 1;
            string trackString = trackNumber.Substring(index, trackNumber.Length - index);
            currentTrack = TypeConverter.StrToIntDef(trackString, -1);
        }
        public static string PrepareAndUrlEncode(string baseUrl, string param1)
        {
            // Encoding comes before formatting so that characters such as "&" cannot break the
            // query; HttpUtility encodes "Simon & Garfunkel" as "Simon+%26+Garfunkel".
            param1 = System.Web.HttpUtility.UrlEncode(param1);
            return string.Format(baseUrl, param1);
        }
        public static string PrepareAndUrlEncode(string baseUrl, string param1, string param2)
        {
            param1 = System.Web.HttpUtility.UrlEncode(param1);
            param2 = System.Web.HttpUtility.UrlEncode(param2);
            return string.Format(baseUrl, param1, param2);
        }
        public static async Task<string> DownloadDoc(string url, bool utf8)
        {
            var webRequest = new DiscogsWebRequest();
            return await webRequest.GetContent(url);
        }
        public static bool AllowedRole(string role)
        {
            List<string> denyTypes = new();
            // Roles are lowercased before lookup, so the deny list must hold lowercase entries.
            string newRole = role.ToLowerInvariant();
            if (denyTypes.Contains(newRole))
            {
                return false;
            }
            return true;
        }
        public static string FixArtist(string artist)
        {
            if (artist == null)
            {
                return string.Empty;
            }
            // Removes the trailing 5-character ", the" and puts "The " in front, e.g. "Beatles,
            // The" becomes "The Beatles".
            if (artist.ToLower().EndsWith(", the")) // Exceptions like "The Bee Gees"
            {
                artist = "The " + artist.Substring(0, artist.Length - 5);
            }
            if (artist != string.Empty)
            {
                // Cuts from the first "(" onward, so "Booka Shade (3)" becomes "Booka Shade "
                // before the final Trim.
                if (artist.EndsWith(")") && (artist.IndexOf("(") >= 0)) // Exceptions like "Booka Shade (3)"
                {
                    artist = artist.Substring(0, artist.IndexOf("("));
                }
            }
            artist = VariousArtistsToVarious(artist);
            return artist.Trim();
        }
        public static string VariousArtistsToVarious(string artist)
        {
            // The comparison ignores case, so "Various Artists" and "VARIOUS ARTISTS" both become
            // "various"; other names pass through unchanged.
            if (artist.ToLower() == "various artists")
            {
                artist = "various";
            }
            return artist;
        }
        public static string BuildDetailsString(string format, string publisher, string year)
        {
            string res;
            if (!string.IsNullOrEmpty(format))
            {
                // For example, format "CD", publisher "EMI" and year "1999" give "Format:
                // CD\nPublisher: EMI\nYear: 1999".
                res = string.Format("Format: {0}\nPublisher: {1}", format, publisher);
            }
            else
            {
                res = string.Format("Publisher: {0}", publisher);
            }
            if (year != string.Empty)
            {
                if (string.IsNullOrEmpty(res))
                {
                    res = "Year: " + year;
                }
                else
                {
                    res = res + "\nYear: " + year;
                }
            }
            return res;
        }

        public static string BuildUrlWithPage(string baseUrl, int page)
        {
            if (page > 0)
            {
                // Page is zero-based: 0 adds nothing and leaves the API's default first page,
                // while 1 adds "&page=2".
                baseUrl += string.Format("&page={0}", page + 1);
            }
            return baseUrl;
        }

        public static string GetSettingsFilePath()
        {
            string userSettingsFolder = PluginPathHelper.SettingsPath;
            return Path.Combine(userSettingsFolder, "discogs.json");
        }

        public static DiscogsSettings GetSettings()
        {
            string filePath = GetSettingsFilePath();
            // A missing file gives default settings, with MaxImages 0. Deserialize uses default
            // options, so JSON property names must match "MaxImages" exactly in case.
            if (File.Exists(filePath))
            {
                string jsonRead = File.ReadAllText(filePath);
                return JsonSerializer.Deserialize<DiscogsSettings>(jsonRead);
            }
            return new DiscogsSettings();
        }

        /// <summary>
        /// Lists every image with its size; primaryIndex is the index of the image typed "primary"
        /// (the last one if several), or -1. No images give an empty list.
        /// </summary>
        public static List<IntermediaImageMatchInfoClass> GetImageResult(Types.Image[] images, string resourceUrl, out int primaryIndex)
        {
            List<IntermediaImageMatchInfoClass> result = new List<IntermediaImageMatchInfoClass>();
            primaryIndex = -1;
            if (images == null)
            {
                return result;
            }
            foreach (Types.Image image in images)
            {
                // The type is compared case-insensitively with DiscogsConstants.DISCOGS_PRIMARY,
                // and every image, primary or not, is added to the result.
                if (string.Equals(image.type, DiscogsConstants.DISCOGS_PRIMARY, StringComparison.CurrentCultureIgnoreCase))
                {
                    primaryIndex = result.Count;
                }
                result.Add(new IntermediaImageMatchInfoClass
                {
                    FullSizeURL = image.uri,
                    Width = image.width,
                    Height = image.height,
                    ResourceUrl = resourceUrl
                });
            }
            return result;
        }

        /// <summary>
        /// The disc number a track-list heading names, e.g. "CD 2", "Disc 3: Live" or "CD2" give 2
        /// and 3; a heading without a disc word and number gives 0.
        /// </summary>
        public static int ParseCdFromHeading(string heading)
        {
            // A word boundary must come before the disc word, and one optional "-", "#", ":" or
            // "." may come between the word and the number, so "Disc-2" gives 2; only the first
            // match counts, so "CD 2/3" gives 2.
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(heading ?? string.Empty,
                @"\b(?:cd|disc|disk|dvd)\s*[-#:.]?\s*(\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return match.Success ? TypeConverter.StrToIntDef(match.Groups[1].Value, 0) : 0;
        }
    }
}
