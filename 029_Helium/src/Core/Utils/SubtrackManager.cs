/*
 * Keeps the list of subtracks of one file and moves it to and from XML text with a Tracks root
 * holding one Track element per subtrack. ParseXml refills the list from that text, and ToXml
 * builds the same shape by wrapping each Subtrack.ToXml fragment, so element names must agree
 * between the two classes. SubtrackIndex maps a playback offset to a list index, using SongLength
 * for the first track and SongOffset for the rest. The other members summarize the list: whether
 * it has entries, whether any track has a length, and the average of the positive ratings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Helium.Core.Utils.Extensions;

namespace Helium.Core.Utils
{
    public class SubtrackManager
    {
        /// <summary>
        /// Public and mutable; ParseXml clears and refills this same list instance rather than
        /// replacing it.
        /// </summary>
        public List<Subtrack> Subtracks = new List<Subtrack>();

        /// <summary>Returns a value stating whether the specified integer falls between, or is equal to, the bounds of the specified range.</summary>
        /// <returns>True if the integer was in range, or was identical to one of its bounds.</returns>
        /// <param name="p">The integer to check.</param>
        /// <param name="start">The lower value of the range.</param>
        /// <param name="end">The higher value of the range.</param>
        private bool isInRange(int p, int start, int end)
        {
            return p >= start && p <= end;
        }

        /// <summary>Returns the index value of the subtrack currently being played, currently as the range between the offsets of the boundaries of two tracks.</summary>
        /// <returns>The index value of the subtrack currently being played.</returns>
        /// <param name="offset">Playback position in seconds of the current file.</param>
        public Int32 SubtrackIndex(Int32 offset)
        {
            // -1 means no match; it is returned for an empty list and when no range below fits.
            if (Subtracks.Count == 0) return -1;
            // The first track is matched by 0 through its SongLength; when SongLength is -1, as
            // ParseXml sets for a missing value, this never matches and the loop decides.
            if (isInRange(offset, 0, Subtracks[0].SongLength)) return 0;
            // Any offset past the last track's start maps to the last track, so there is no upper
            // limit.
            if (offset > Subtracks[Subtracks.Count - 1].SongOffset) return Subtracks.Count - 1;
            // The loop starts at 1 and checks the range between track i-1 and track i. An offset
            // equal to a boundary returns the earlier track. With offsets 0, 200 and 400, a
            // position of 300 returns 1.
            for (Int32 i = 1; i < Subtracks.Count; i++)
            {
                Int32 offsetStart = Subtracks[i - 1].SongOffset;
                Int32 offsetEnd = Subtracks[i].SongOffset;
                if (isInRange(offset, offsetStart, offsetEnd)) return i - 1;
            }
            // Reached when no pair of neighbouring offsets encloses the position, for example a
            // negative offset when the first track starts at 0.
            return -1;
        }

        private string cleanXmlData(string data)
        {
            // Turns the escaped forms of > and < back into characters and leaves other entities
            // such as &amp; as they are. XElement.Value already decodes entities, so only text
            // that was escaped twice changes.
            return data.Replace("&gt;", ">").Replace("&lt;", "<");
        }

        public void ParseXml(string xml)
        {
            // Null or empty input returns before Clear, so the existing list is kept.
            if (string.IsNullOrEmpty(xml)) return;
            // From here on the old list is gone, so text that fails below leaves the list empty or
            // partly filled.
            Subtracks.Clear();
            XDocument doc;
            try
            {
            doc = XDocument.Parse(xml);
            }
            catch (Exception)
            {
                // Any parse error is swallowed and leaves the list empty.
                return;
            }
            // A root not named Tracks makes Element return null, and the Elements call on it
            // throws here, outside the try above.
            var qry = from trk in doc.Element("Tracks").Elements("Track")
                      select new
                      {
                          // Missing string elements become empty strings and missing numbers
                          // become -1. ReleaseYear, SongLength, RecordingYear and Obscure also map
                          // an empty element to -1, while empty or non-numeric text in CurrentCD,
                          // TotalCD or Rating makes int.Parse throw.
                          Artist = (trk.Element("Artist") == null ? "" : trk.Element("Artist").Value),
                          Remix = (trk.Element("Remix") == null ? "" : trk.Element("Remix").Value),
                          Title = (trk.Element("Title") == null ? "" : trk.Element("Title").Value),
                          CurrentCd = (trk.Element("CurrentCD") == null ? (-1) : int.Parse(trk.Element("CurrentCD").Value)),
                          TotalCd = (trk.Element("TotalCD") == null ? (-1) : int.Parse(trk.Element("TotalCD").Value)),
                          ReleaseYear = ((trk.Element("ReleaseYear") == null) || (trk.Element("ReleaseYear").Value == "") ? (-1) : int.Parse(trk.Element("ReleaseYear").Value)),
                          Bpm = (trk.Element("BPM") == null ? "" : trk.Element("BPM").Value),
                          Genre = (trk.Element("Genre") == null ? "" : trk.Element("Genre").Value),
                          SongLength = ((trk.Element("SongLength") == null) || (trk.Element("SongLength").Value == "") ? (-1) : int.Parse(trk.Element("SongLength").Value)),
                          Rating = (trk.Element("Rating") == null ? (-1) : int.Parse(trk.Element("Rating").Value)),
                          FeaturedArtist = (trk.Element("FeaturedArtist") == null ? "" : trk.Element("FeaturedArtist").Value),
                          Subtitle = (trk.Element("Subtitle") == null ? "" : trk.Element("Subtitle").Value),
                          Mood = (trk.Element("Mood") == null ? "" : trk.Element("Mood").Value),
                          Preference = (trk.Element("Preference") == null ? "" : trk.Element("Preference").Value),
                          Situation = (trk.Element("Situation") == null ? "" : trk.Element("Situation").Value),
                          Tempo = (trk.Element("Tempo") == null ? "" : trk.Element("Tempo").Value),
                          Lyricist = (trk.Element("Lyricist") == null ? "" : trk.Element("Lyricist").Value),
                          Composer = (trk.Element("Composer") == null ? "" : trk.Element("Composer").Value),
                          Band = (trk.Element("Band") == null ? "" : trk.Element("Band").Value),
                          Conductor = (trk.Element("Conductor") == null ? "" : trk.Element("Conductor").Value),
                          ProductionCredits = (trk.Element("ProductionCredits") == null ? "" : trk.Element("ProductionCredits").Value),
                          MusicianCredits = (trk.Element("MusicianCredits") == null ? "" : trk.Element("MusicianCredits").Value),
                          Studio = (trk.Element("Studio") == null ? "" : trk.Element("Studio").Value),
                          RecordingYear = ((trk.Element("RecordingYear") == null) || (trk.Element("RecordingYear").Value == "") ? (-1) : int.Parse(trk.Element("RecordingYear").Value)),
                          MultipleArtists = (trk.Element("MultipleArtists") == null ? "" : trk.Element("MultipleArtists").Value),
                          Obscure = ((trk.Element("Obscure") == null) || (trk.Element("Obscure").Value == "") ? (-1) : int.Parse(trk.Element("Obscure").Value)),
                          TitleSortOrder = (trk.Element("TitleSortOrder") == null ? "" : trk.Element("TitleSortOrder").Value),
                          ArtistSortOrder = (trk.Element("ArtistSortOrder") == null ? "" : trk.Element("ArtistSortOrder").Value),
                          AlbumArtistSortOrder = (trk.Element("AlbumArtistSortOrder") == null ? "" : trk.Element("AlbumArtistSortOrder").Value),
                          AlbumSortOrder = (trk.Element("AlbumSortOrder") == null ? "" : trk.Element("AlbumSortOrder").Value)
                      }; // query
            // The query runs lazily here, one Track at a time, so an int.Parse failure throws
            // mid-loop and keeps the subtracks added so far.
            foreach (var data in qry)
            {
                // Most strings pass through cleanXmlData, but Bpm and the four sort-order fields
                // are copied as read. SongOffset is not set and stays 0.
                Subtrack st = new Subtrack {
                    Artist = cleanXmlData(data.Artist),
                    Remix = cleanXmlData(data.Remix),
                    Title = cleanXmlData(data.Title),
                    CurrentCd = data.CurrentCd,
                    TotalCds = data.TotalCd,
                    ReleaseYear = data.ReleaseYear,
                    Bpm = data.Bpm,
                    Genre = cleanXmlData(data.Genre),
                    SongLength = data.SongLength,
                    Rating = data.Rating,
                    SecondaryArtist = cleanXmlData(data.FeaturedArtist),
                    Subtitle = cleanXmlData(data.Subtitle),
                    Mood = cleanXmlData(data.Mood),
                    Preference = cleanXmlData(data.Preference),
                    Situation = cleanXmlData(data.Situation),
                    Tempo = cleanXmlData(data.Tempo),
                    Lyricist = cleanXmlData(data.Lyricist),
                    Composer = cleanXmlData(data.Composer),
                    BandOrchestra = cleanXmlData(data.Band),
                    Conductor = cleanXmlData(data.Conductor),
                    ProductionCreditsList = cleanXmlData(data.ProductionCredits),
                    MusicianCreditsList = cleanXmlData(data.MusicianCredits),
                    Studio = cleanXmlData(data.Studio),
                    RecordingYear = data.RecordingYear,
                    MultipleArtists = cleanXmlData(data.MultipleArtists),
                    Obscure = data.Obscure,
                    TitleSortOrder = data.TitleSortOrder,
                    ArtistSortOrder = data.ArtistSortOrder,
                    AlbumArtistSortOrder = data.AlbumArtistSortOrder,
                    AlbumSortOrder = data.AlbumSortOrder
                };
                this.Subtracks.Add(st);
            }
        }

        public bool SubtracksExists => Subtracks.Count > 0;

        /// <summary>
        /// True as soon as one track has a positive length; the -1 stored for a missing length
        /// counts as no length.
        /// </summary>
        public bool SubtracksHaveLength
        {
            get
            {
                foreach (var t in Subtracks)
                {
                    if (t.SongLength > 0) return true;
                }
                return false;
            }
        }

        public int GetAverageRating
        {
            get
            {
                Int32 ratings = 0;
                double rating = 0;
                foreach (var t in Subtracks)
                {
                    // Ratings of 0 or below, including the -1 for a missing Rating, are left out
                    // of both the sum and the count.
                    if (t.Rating <= 0) continue;
                    ratings++;
                    rating += t.Rating;
                }
                // With no positive rating the result is 0, which also avoids dividing by zero.
                if (ratings == 0) return 0;
                // The cast truncates: ratings 3, 4 and 4 give 11 / 3 = 3.67, returned as 3.
                return (Int32)(rating / ratings);
            }
        }

        public string ToXml
        {
            get
            {
                // An empty list gives an empty string, not an empty Tracks element.
                if (Subtracks.Count == 0)
                    return string.Empty;
                var sb = new System.Text.StringBuilder();
                // The UTF-8 declaration is plain text here; nothing in this method encodes the
                // string.
                sb.AppendLine(XML_PI);
                sb.AppendLine(TRACKS_OPENING);
                foreach (var t in Subtracks)
                {
                    sb.AppendLine(TRACK_OPENING);
                    // Each fragment goes unchanged between Track tags; since Subtrack escapes its
                    // values and always writes a numeric Rating, the text parses back through
                    // ParseXml.
                    sb.AppendLine(($"{t.ToXml}"));
                    sb.AppendLine(TRACK_CLOSING);
                }
                sb.AppendLine(TRACKS_CLOSING);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Fixed markup written around the subtrack fragments; the Tracks and Track names are the
        /// ones ParseXml requires.
        /// </summary>
        private const string XML_PI = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        private const string TRACKS_OPENING = "<Tracks>";
        private const string TRACKS_CLOSING = "</Tracks>";
        private const string TRACK_OPENING = "<Track>";
        private const string TRACK_CLOSING = "</Track>";
    }
}
