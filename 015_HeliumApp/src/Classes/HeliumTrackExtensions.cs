/*
 * Merges tag values parsed from a filename, held in a ResultSet, into a HeliumTrack in place, one
 * field at a time. MapFromFilenameToTag first rebuilds the artist list, then passes each existing
 * track value and its parsed counterpart through one of three Get...FromFilenameToTag helpers.
 * Numeric text is converted first with ToInt or ToFloat. Each helper and the artist step read the
 * global FilenameToTagOverwrite flag, which decides whether parsed values or existing ones take
 * precedence.
 */
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Core.Utils.Extensions;
using Helium.FilenameToTag;
using System.Collections.Generic;



namespace Helium.App.Classes
{
    public static class HeliumTrackExtensions
    {
        /// <summary>
        /// With overwrite on, non-empty parsed data replaces the source; with it off, a non-empty
        /// source is kept and data is used only when the source is null or empty. The result is
        /// null or empty only when both inputs are.
        /// </summary>
        public static string? GetStringFromFilenameToTag(string? source, string? data)
        {
            if (HeliumGlobal.Instance.FilenameToTagOverwrite)
            {
                if (!string.IsNullOrEmpty(data))
                    return data;

                return source;
            }
            else
            {
                if (!string.IsNullOrEmpty(source))
                {
                    if (string.IsNullOrEmpty(data))
                        return source;
                    else
                        return source;
                }
                else
                {
                    return data;
                }
            }
        }


        
        /// <summary>
        /// Returns 0 for null, empty or non-numeric text, so a missing number falls into the "not
        /// positive" cases of the numeric helpers.
        /// </summary>
        public static int ToInt(string s)
        {
            if (int.TryParse(s, out int value))
                return value;

            return 0;
        }

        public static float ToFloat(string s)
        {
            return Core.Utils.Extensions.StringParseExtensions.ParseFloat(s);
        }



        /// <summary>
        /// Zero and negative numbers count as unset. With overwrite on, a positive source is never
        /// replaced: source 0 and data 5 gives 5, while source 3 and data 5 gives 3. With overwrite
        /// off, a positive source or exactly -1 is kept, and any other source takes data even when
        /// data is 0 or negative, so source 0 and data -2 gives -2.
        /// </summary>
        public static int GetIntFromFilenameToTag(int source, int data)
        {
            if (HeliumGlobal.Instance.FilenameToTagOverwrite)
            {
                if (source <= 0)
                {
                    if (data > 0)
                        return data;

                    return source;
                }
                else
                {
                    return source;
                }
            }
            else
            {
                if (source > 0)
                {
                    return source;
                }
                else if (source == -1)
                {
                    return source;
                }
                else
                {
                    return data;
                }
            }
        }

        /// <summary>
        /// Same precedence as the int helper applied to floats; with overwrite off, exactly -1.0 is
        /// the only non-positive source that is kept.
        /// </summary>
        public static float GetFloatFromFilenameToTag(float source, float data)
        {
            if (HeliumGlobal.Instance.FilenameToTagOverwrite)
            {
                if (source <= 0)
                {
                    if (data <= 0)
                        return source;

                    return data;
                }
                else
                {
                    return source;
                }
            }
            else
            {
                if (source > 0)
                {
                    return source;
                }
                else if (source == -1)
                {
                    return source;
                }
                else
                {
                    return data;
                }
            }
        }

        /// <summary>
        /// Copies each item's Artist and Command into a new detail item, in the order
        /// MultipleArtists holds them.
        /// </summary>
        static List<HeliumArtistDetailItem> FromMultipleArtists(Abstractions.Models.MultipleArtists ma)
        {
            List<HeliumArtistDetailItem> artists = new List<HeliumArtistDetailItem>();
            foreach (var item in ma.Items)
            {
                artists.Add(new HeliumArtistDetailItem
                {
                    Name = item.Artist,
                    Function = item.Command
                });
            }

            return artists;
        }

        public static void MapFromFilenameToTag(this HeliumTrack track, ResultSet data)
        {
            // Overwrite on: a parsed artist replaces both the artist string and the list. Without
            // one, the list is rebuilt from the track's own artist, so a parsed featured artist is
            // still added.
            if (HeliumGlobal.Instance.FilenameToTagOverwrite)
            {
                if (!string.IsNullOrEmpty(data.Artist))
                {
                    string featArtist = data.FeaturedArtist;

                    Abstractions.Models.MultipleArtists ma = new Abstractions.Models.MultipleArtists();
                    // The artist string seeds the list, and a featured artist, if present, is
                    // appended with the "ft." function.
                    ma.Populate(data.Artist, string.Empty, string.Empty);
                    if (!string.IsNullOrEmpty(featArtist))
                        ma.AddItem("ft.", featArtist);

                    track.Artist = data.Artist;
                    track.Artists = FromMultipleArtists(ma);
                }
                else
                {
                    if (!string.IsNullOrEmpty(track.Artist))
                    {
                        string featArtist = data.FeaturedArtist;

                        Abstractions.Models.MultipleArtists ma = new Abstractions.Models.MultipleArtists();
                        ma.Populate(track.Artist, string.Empty, string.Empty);
                        if (!string.IsNullOrEmpty(featArtist))
                            ma.AddItem("ft.", featArtist);

                        track.Artists = FromMultipleArtists(ma);
                    }
                }
            }
            else
            {
                // Overwrite off: artist data is applied only when the track's ArtistString is
                // empty; otherwise Artist and Artists stay as they are.
                if (string.IsNullOrEmpty(track.ArtistString))
                {
                    string featArtist = data.FeaturedArtist;

                    Abstractions.Models.MultipleArtists ma = new Abstractions.Models.MultipleArtists();
                    ma.Populate(data.Artist, string.Empty, string.Empty);
                    if (!string.IsNullOrEmpty(featArtist))
                        ma.AddItem("ft.", featArtist);

                    track.Artist = data.Artist;
                    track.Artists = FromMultipleArtists(ma);
                }
            }

            track.AlbumArtist = GetStringFromFilenameToTag(track.AlbumArtist, data.AlbumArtist);
            track.Title = GetStringFromFilenameToTag(track.Title, data.Title);
            track.Subtitle = GetStringFromFilenameToTag(track.Subtitle, data.Subtitle);
            track.Remix = GetStringFromFilenameToTag(track.Remix, data.Remix);
            track.Comment = GetStringFromFilenameToTag(track.Comment, data.Comment);
            track.Album = GetStringFromFilenameToTag(track.Album, data.Album);
            track.AlbumSubtitle = GetStringFromFilenameToTag(track.AlbumSubtitle, data.AlbumSubtitle);

            // Numbers arrive as text, and ToInt turns missing or unparseable values into 0, which
            // the int helper treats as no data.
            track.CurrentTrack = GetIntFromFilenameToTag(track.CurrentTrack, ToInt(data.CurrentTrack));
            track.TotalTracks = GetIntFromFilenameToTag(track.TotalTracks, ToInt(data.TotalTracks));

            track.CurrentCd = GetIntFromFilenameToTag(track.CurrentCd, ToInt(data.CurrentCD));
            track.TotalCds = GetIntFromFilenameToTag(track.TotalCds, ToInt(data.TotalCDs));

            track.RecordingYear = GetIntFromFilenameToTag(track.RecordingYear, ToInt(data.RecordingYear));
            track.ReleaseYear = GetIntFromFilenameToTag(track.ReleaseYear, ToInt(data.ReleaseYear));

            // BPM goes through the float helper under the same rules.
            track.Bpm = GetFloatFromFilenameToTag(track.Bpm, ToFloat(data.BPM));

            track.Composer = GetStringFromFilenameToTag(track.Composer, data.Composer);
            track.Lyricist = GetStringFromFilenameToTag(track.Lyricist, data.Lyricist);
            track.Genre = GetStringFromFilenameToTag(track.Genre, data.Genre);
            track.Mood = GetStringFromFilenameToTag(track.Mood, data.Mood);
            track.Situation = GetStringFromFilenameToTag(track.Situation, data.Situation);
            track.Language = GetStringFromFilenameToTag(track.Language, data.Language);
            track.Tempo = GetStringFromFilenameToTag(track.Tempo, data.Tempo);

            track.Preference = GetStringFromFilenameToTag(track.Preference, data.Preference);
            track.BandOrchestra = GetStringFromFilenameToTag(track.BandOrchestra, data.BandOrchestra);
            track.Conductor = GetStringFromFilenameToTag(track.Conductor, data.Conductor);
            track.PartOfSeries = GetStringFromFilenameToTag(track.PartOfSeries, data.PartOfSeries);

            track.Media = GetStringFromFilenameToTag(track.Media, data.Media);
            track.CatalogNumber = GetStringFromFilenameToTag(track.CatalogNumber, data.CatalogNumber);
            // Several parsed fields go to differently named track fields: ProducedNotice to
            // Produced, Label to Publisher and FileOwner to Owner.
            track.Produced = GetStringFromFilenameToTag(track.Produced, data.ProducedNotice);
            track.Publisher = GetStringFromFilenameToTag(track.Publisher, data.Label);
            track.Copyright = GetStringFromFilenameToTag(track.Copyright, data.Copyright);
            track.Grouping = GetStringFromFilenameToTag(track.Grouping, data.Grouping);
            track.EncodedBy = GetStringFromFilenameToTag(track.EncodedBy, data.EncodedBy);
            track.SoftwareSettings = GetStringFromFilenameToTag(track.SoftwareSettings, data.SoftwareSettings);
            track.Owner = GetStringFromFilenameToTag(track.Owner, data.FileOwner);

            track.OrgArtist = GetStringFromFilenameToTag(track.OrgArtist, data.OriginalArtist);
            track.OrgTitle = GetStringFromFilenameToTag(track.OrgTitle, data.OriginalTitle);
            track.OrgYear = GetIntFromFilenameToTag(track.OrgYear, ToInt(data.OriginalYear));
            track.OrgLyricist = GetStringFromFilenameToTag(track.OrgLyricist, data.OriginalLyricist);

            track.Isrc = GetStringFromFilenameToTag(track.Isrc, data.ISRC);
        }
    }
}
