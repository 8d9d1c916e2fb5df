/*
 * Parses a CUE sheet into CueItem tracks with artist, title, start offset and length, and sets the
 * sheet's main file, title and performer. ReadCueFile first scans for INDEX positions, titles and
 * performers that follow the first quoted FILE line. If per-track performers were found and the
 * audio file exists, tracks are built from those parallel lists by position, and the last track
 * ends at the audio file's duration. Otherwise a second, keyword-driven pass builds one item per
 * TRACK line and keeps only INDEX 01 positions. Positions become DateTime values on today's date,
 * so subtracting two of them yields a TimeSpan length.
 */
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalreLia;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;

namespace Helium.Models.Classes
{
    public class CueFileReader
    {
        public string MainFilename { get; set; }
        public string MainTitle { get; set; }
        public string MainArtist { get; set; }

        #region Private stuff
        /// <summary>
        /// Missing or unparsable fields count as zero, so "05" gives 300 and "ab:10" gives 10;
        /// anything past the third field is ignored.
        /// </summary>
        private double cueLengthToDouble(string len)
        {
            int m = 0;
            int s = 0;
            double d = 0;
            List<string> a = len.Split(':').ToList();
            if (a.Count > 0)
            {
                int n;
                if (int.TryParse(a[0], out n))
                    m = n;
                if (a.Count > 1)
                {
                    if (int.TryParse(a[1], out n))
                        s = n;
                    if (a.Count > 2)
                    {
                        double parsedFrames;
                        if (double.TryParse(a[2], out parsedFrames))
                            d = parsedFrames;
                    }
                }
            }
            // The third field is cue frames, 75 to the second, so "01:30:50" gives 90.67.
            return ((m*60) + s + (d/75));
        }

        /// <summary>Convert a Cue length (mm:ss:nn) to a datetime (just to do calculations).</summary>
        /// <param name="len">Cue length</param>
        /// <returns>DateTime object</returns>
        public static DateTime CueLengthToDateTime(string len)
        {
            int m = 0;
            int s = 0;
            double d = 0;
            List<string> a = len.Split(':').ToList();
            if (a.Count > 0)
            {
                int n;
                if (int.TryParse(a[0], out n))
                    m = n;
                if (a.Count > 1)
                {
                    if (int.TryParse(a[1], out n))
                        s = n;
                    if (a.Count > 2)
                    {
                        double parsedFrames;
                        if (double.TryParse(a[2], out parsedFrames))
                            d = parsedFrames;
                    }
                }
            }
            // Only today's date is taken from Now; the time of day comes entirely from the cue
            // value, so two results built on the same day subtract to the span between them.
            DateTime dt = DateTime.Now;
            // Minutes past 59 roll into hours, so "75:10:00" becomes 01:15:10. Minutes of 1440 or
            // more, seconds of 60 or more, or a frame field of 75 or more are outside the DateTime
            // constructor's ranges and make it throw.
            int hours = m/60;
            int minutes = m - (hours*60);
            int seconds = s;
            // The frame field counts cue frames, 75 to the second, turned into milliseconds.
            double milliseconds = d*1000/75;
            // The cast truncates, so frame 50 gives 666.67 and then 666 ms.
            DateTime finalDateTime = new DateTime(dt.Year, dt.Month, dt.Day, hours, minutes, seconds,
                (int)(milliseconds));
            return finalDateTime;
        }

        /// <summary>
        /// Treats duration as whole seconds and folds hours into minutes before reparsing. For
        /// example 3725 becomes "62:05:00" and then 01:02:05 on today's date; the frame field is
        /// always zero.
        /// </summary>
        public static DateTime ConvertDurationToCueTime(long duration)
        {
            long dur = duration;
            long hours = dur/3600;
            dur -= (hours*3600);
            long minutes = dur/60;
            dur -= (minutes*60);
            long seconds = dur;
            minutes += (hours*60);

            string len = string.Format("{0:00}:{1:00}:00", minutes, seconds);
            return CueLengthToDateTime(len);
        }
        #endregion

        /// <summary>
        /// Filled by ReadCueFile and cleared only after the sheet has been read, so a file that
        /// cannot be read leaves the earlier tracks in place.
        /// </summary>
        public List<CueItem> Tracks = new List<CueItem>();
        /// <summary>Read a CUE file into memory.</summary>
        /// <param name="filename">CUE file to read</param>
        /// <param name="sourceFile">Contains the full path of the source file (if available).</param>
        public void ReadCueFile(string filename, string sourceFile)
        {
            string[] lines = new string[] { };
            try {
                // The sheet is decoded as ISO-8859-1. Any read failure returns before Tracks or
                // the main fields are touched.
                lines = System.IO.File.ReadAllLines(filename, System.Text.Encoding.GetEncoding("iso-8859-1"));
            } catch { return; }

            Tracks.Clear();

            // finishedMain turns true at the first quoted FILE line. Before it, TITLE and
            // PERFORMER set the sheet-level fields; after it, they go into the per-track lists.
            bool finishedMain = false;
            string lastLine = string.Empty;
            // fakeString holds the keyword of the last handled line. An INDEX line is kept only
            // when the previous handled line was not an INDEX, so of INDEX 00 followed by INDEX 01
            // only INDEX 00 is kept. Unquoted TRACK lines leave fakeString unchanged.
            string fakeString = string.Empty;

            //nicety
            List<string> itemLines = new List<string>(lines);
            StringComparison comp = StringComparison.InvariantCultureIgnoreCase;

            int lineNumber = 0;
            List<string> indexes = new List<string>();
            List<string> titles = new List<string>();
            List<string> performers = new List<string>();

            for (int i = 0; i < itemLines.Count; i++)
            {
                string preLine = itemLines[i];
                string line = preLine.Trim();

                // Aangezien ie er is, moet ie er uit.
                if ((line.IndexOf("FILE \"", comp) == 0) && (finishedMain))
                {
                    // A second quoted FILE line ends this pass, so only entries belonging to the
                    // first file are collected here.
                    fakeString = "FILE";
                    break;
                }

                // TRACK lines have no quote, so only FILE lines set finishedMain. MainFilename is
                // the cue sheet's directory combined with the name.
                if ((line.IndexOf("FILE \"", comp) == 0) || (line.IndexOf("TRACK ", comp) == 0))
                {
                    string file = line.Trim();
                    int x = file.IndexOf("\"", comp);
                    if (x != -1)
                    {
                        file = file.Substring(x + 1);
                        x = file.IndexOf("\"", comp); //meerdere maal nodig...
                        file = file.Substring(0, x);
                        file = file.Replace("\"", string.Empty);
                        // Only the first file name is taken, and a MainFilename left from an
                        // earlier read on the same instance is kept.
                        if (string.IsNullOrEmpty(MainFilename))
                            MainFilename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename) ?? string.Empty, file);
                        fakeString = "FILE";
                        finishedMain = true;
                    }
                }

                if ((line.IndexOf("INDEX ", comp) == 0) && (finishedMain))
                {
                    string index = line.Trim();
                    // For "INDEX 01 00:00:00" the first cut drops "INDEX " and the second keeps
                    // from the next space, giving " 00:00:00". int.TryParse accepts the leading
                    // space.
                    index = index.Substring(index.IndexOf(' ') + 1);
                    index = index.Substring(index.IndexOf(' '));
                    if (!(fakeString.IndexOf("INDEX ", comp) == 0))
                        indexes.Add(index);
                    fakeString = line.Substring(0, 8);
                }
                else if (line.IndexOf("TITLE", comp) == 0)
                {
                    string title = line.Trim();
                    int quotePos = title.IndexOf("\"", comp);
                    // With quotes, everything from the first quote on is kept and all quotes are
                    // removed; without quotes, the five letters of TITLE are dropped and the rest
                    // is trimmed.
                    title = quotePos != -1 ? title.Substring(quotePos) : title.Substring(5).Trim();
                    title = title.Replace("\"", string.Empty);
                    // Titles are appended in sheet order, and the list is later matched to
                    // performers and indexes by position.
                    if (finishedMain)
                        titles.Add(title);
                    else
                        MainTitle = title;
                    fakeString = "TITLE";
                }
                else if (line.IndexOf("PERFORMER", comp) == 0)
                {
                    string performer = line.Trim();
                    int pq = performer.IndexOf("\"", comp);
                    // Same rule as for titles, dropping the nine letters of PERFORMER when there
                    // are no quotes.
                    performer = pq != -1 ? performer.Substring(pq) : performer.Substring(9).Trim();
                    performer = performer.Replace("\"", string.Empty);
                    if (finishedMain)
                        performers.Add(performer);
                    else
                        MainArtist = performer;
                    fakeString = "PERFORMER";
                }


                lineNumber++;
            }

            bool failure = false;
            string fileName = sourceFile;
            // An explicit sourceFile wins. Otherwise MainFilename is used if it exists, and
            // failure records that neither path names an existing file.
            if (string.IsNullOrEmpty(fileName) && System.IO.File.Exists(MainFilename))
                fileName = MainFilename;

            if (!System.IO.File.Exists(fileName))
                failure = true;

            // This path pairs performers[i], titles[i] and indexes[i] by position, one item per
            // performer.
            if (!failure && performers.Count > 0)
            {
                //Easy
                IMAudioFile tl = new IMAudioFile(HeliumGlobal.Instance.Id3V2TagModes, HeliumGlobal.Instance,
                    HeliumGlobal.Instance);
                tl.LoadFile(fileName);
                // The duration is used only as the end of the last track.
                long duration = tl.GetAudioProperties.Duration;

                //forget the complexity
                lineNumber = 0;
                for (int i = 0; i < performers.Count; i++)
                {
                    CueItem item = new CueItem {Artist = performers[i], Title = titles[i]};
                    // A performer with no matching index keeps the default Offset and TrackLength.
                    if (i < indexes.Count)
                    {
                        DateTime offset = CueLengthToDateTime(indexes[i]);
                        item.Offset = offset;
                        DateTime next;
                        // Each track runs to the next index, and the last runs to the file's
                        // duration. Indexes 00:00:00 and 03:30:00 with a 420-second file give 3:30
                        // for both tracks.
                        if (i < (indexes.Count - 1))
                            next = CueLengthToDateTime(indexes[i + 1]);
                        else
                            next = ConvertDurationToCueTime(duration);
                        TimeSpan trackLength = next - offset;
                        item.TrackLength = trackLength;
                    }
                    Tracks.Add(item);
                }

            }
            else
            {
                // Without per-track performers, or without the audio file, the sheet is parsed again
                // by keyword, and only INDEX 01 offsets are kept. Without the audio file the last
                // track's length is left at zero.
                if (performers.Count == 0 || failure)
                {
                    long duration = 0;
                    if (!failure)
                    {
                        // Here the file is opened without tag settings or a field mapper, only to
                        // read its duration.
                        IMAudioFile tl = new IMAudioFile((IIMTagSettings)null, (ICustomFieldMapper)null);
                        tl.LoadFile(fileName);
                        duration = tl.GetAudioProperties.Duration;
                    }

                    // Indexes from the first pass are discarded, because this pass collects them
                    // again under its own rules.
                    indexes.Clear();

                    bool fileFound = false;
                    CueItem currentItem = null;
                    // This pass reads every line, including those after a second FILE line.
                    // PERFORMER lines are not handled, so Artist stays unset.
                    foreach (string preLine in itemLines)
                    {
                        string line = preLine.Trim();
                        int space = line.IndexOf(' ');
                        string word = space == -1 ? line : line.Substring(0, space);

                        if (word.Equals("rem", StringComparison.InvariantCultureIgnoreCase)) //skippen?
                        {
                            continue;
                        }
                        // Any FILE line, quoted or not, ends the sheet-level section.
                        if (word.Equals("file", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!fileFound)
                                fileFound = true;
                        }
                        else if (word.Equals("track", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Each TRACK line closes the previous item and opens a new one; the
                            // last open item is added after the loop.
                            if (currentItem != null)
                                Tracks.Add(currentItem);
                            currentItem = new CueItem();
                        }
                        else if (word.Equals("title", StringComparison.InvariantCultureIgnoreCase))
                        {
                            int quotePos = line.IndexOf('\"');
                            string title = quotePos != -1 ? line.Substring(quotePos + 1) : line.Substring(5).Trim();
                            if (quotePos != -1)
                                title = title.Substring(0, title.LastIndexOf('\"'));

                            // A TITLE before any FILE line sets MainTitle. A TITLE after FILE but
                            // before the first TRACK has no item to go to and is dropped.
                            if (!fileFound)
                            {
                                MainTitle = title;
                            }
                            else
                            {
                                if (currentItem != null)
                                {
                                    currentItem.Title = title;
                                }
                            }
                        }
                        else if (word.Equals("index", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // INDEX 01 00:00:00
                            string index = line.Substring(line.IndexOf(' ')).Trim();
                            // For "INDEX 01 00:00:00" this leaves "01".
                            index = index.Substring(0, index.IndexOf(' '));
                            if (index == "01")
                            {
                                // The position is taken from the last space onward. The i-th kept
                                // position is later applied to Tracks[i] by order alone.
                                indexes.Add(line.Substring(line.LastIndexOf(' ')));
                            }
                        }
                    }
                    if (currentItem != null)
                        Tracks.Add(currentItem);

                    for (int i = 0; i < indexes.Count; i++)
                    {
                        DateTime offset = CueLengthToDateTime(indexes[i]);
                        Tracks[i].Offset = offset;
                        DateTime next;
                        if (i < (indexes.Count - 1))
                            next = CueLengthToDateTime(indexes[i + 1]);
                        else
                            next = duration > 0 ? ConvertDurationToCueTime(duration) : offset;
                        TimeSpan trackLength = next - offset;
                        Tracks[i].TrackLength = trackLength;
                    }
                }
            }
        }
    }
}
