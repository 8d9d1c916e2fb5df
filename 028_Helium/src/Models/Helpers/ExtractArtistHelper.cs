/*
 * Splits an artist credit string into separate artist names and the connecting words between them,
 * so the pieces can be shown or stored separately. The constructor runs the whole parse once, so
 * the lists only ever reflect the string given at construction. The parse cuts the text into words
 * on spaces, keeps exclude-list entries together as one word, and cuts the word stream at each
 * configured command word. It then splits each resulting artist on commas, slashes or semicolons.
 * After a parse that was not skipped, ArtistList and CommandList have equal length, and
 * CommandList[i] is the connector written before ArtistList[i], with an empty connector first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Models.Helpers
{
    public class ExtractArtistHelper
    {
        private readonly string workString;

        /// <summary>
        /// Both properties expose the live lists built by extractData, so changing them changes
        /// what FullString and FullStringForSave produce.
        /// </summary>
        public List<string> ArtistList => artistList;
        public List<string> CommandList => commandList;

        private List<string> artistList = new List<string>();

        private List<string> commandList = new List<string>();

        public ExtractArtistHelper(string data)
        {
            // The field must be set before extractData runs, because the parse reads it.
            workString = data;
            extractData();
        }

        /// <summary>
        /// True when the parse produced two or more artists, including one credit split only by a
        /// comma, slash or semicolon.
        /// </summary>
        public bool HasMultipleArtists => (artistList.Count > 1);

        public string FullString
        {
            get
            {
                // A single artist, or a string skipped by the exclude list, is returned exactly as
                // given: no trimming and no command translation.
                if (!HasMultipleArtists) return workString;
                var fs = string.Empty;
                // Rebuilds the text from the pairs using translated connectors. For example,
                // artists [A, B] and commands ["", "feat."] give "  A feat. B", and the final Trim
                // removes the leading spaces. Pieces split on commas are written as "A , B".
                for (var i = 0; i < artistList.Count; i++)
                    if (i < commandList.Count) fs += " " + commandList[i].Trim() + " " + artistList[i].Trim();
                    else fs += " , " + artistList[i].Trim();
                return fs.Trim();
            }
        }

        public string FullStringForSave
        {
            get
            {
                // Writes each pair as connector|artist|, so the first pair starts with a bare
                // separator: [A, B] with ["", "feat."] becomes "|A|feat.|B|". Trim only strips
                // whitespace, not the trailing separator. A skipped string yields an empty result
                // because both lists are empty.
                var fs = string.Empty;
                for (var i = 0; i < artistList.Count; i++)
                    if (i < commandList.Count && i < artistList.Count) fs += commandList[i].Trim() + "|" + artistList[i] + "|";
                return fs.Trim();
            }
        }

        private void extractData()
        {
            artistList.Clear();
            commandList.Clear();

            var normalizedWords = new List<string>();
            // Each parse builds its own handler, which loads the exclude and command lists in its
            // constructor.
            var handler = new ExtractArtistListHandler();
            // A string that exactly matches an exclude entry counts as one name. Both lists stay
            // empty, so HasMultipleArtists is false and FullString returns the string unchanged.
            if (handler.IsExcluded(workString)) return;
            var restString = workString.Trim();
            // First pass: break the text into words on spaces. Each Trim drops the spaces that
            // follow, so runs of spaces act as one.
            while (restString.IndexOf(' ') != -1)
            {
                var isPartiallyExcluded = string.Empty;
                // If the remaining text starts with an exclude entry, the entry's own spelling is
                // added as one word and that many characters are cut off. The match ignores case
                // and does not check word boundaries. This keeps names that contain spaces or
                // command words together as a unit.
                if (handler.IsPartiallyExcluded(restString, out isPartiallyExcluded))
                {
                    normalizedWords.Add(isPartiallyExcluded);
                    restString = restString.Substring(isPartiallyExcluded.Length).Trim();
                }

                // Cutting an excluded prefix may leave a single word; that word is added after the
                // loop, not here.
                if (restString.IndexOf(' ') == -1) break;

                var w = restString.Substring(0, restString.IndexOf(' '));
                normalizedWords.Add(w);
                restString = restString.Substring(restString.IndexOf(' ') + 1).Trim();
            }

            // The last word never has a space after it, so it is added here; for text without
            // spaces this is the whole string.
            normalizedWords.Add(restString.Trim());

            restString = string.Empty;
            // Second pass: collect words into an artist until a command word appears. For example,
            // the words A, feat., B, &, C, with both feat. and & configured, give the artists A,
            // B, C and two translated commands. A leading command yields an empty artist.
            foreach (var w in normalizedWords)
            {
                if (handler.IsCommand(w))
                {
                    artistList.Add(restString.Trim());
                    commandList.Add(handler.GetTranslatedCommand(w));
                    restString = string.Empty;
                }
                else
                {
                    restString += " " + w;
                }
            }

            // After a trailing command the collected text is empty, so no artist is added after
            // it.
            if (!string.IsNullOrEmpty(restString)) artistList.Add(restString.Trim());
            // The empty entry at index 0 aligns the lists so that commandList[i] is the connector
            // before artistList[i]; for A, B, C the commands become "", feat., &.
            commandList.Insert(0, string.Empty);

            var artistParts = new List<string>();
            var cmdParts = new List<string>();
            var index = 0;
            // Third pass: split each artist on the first separator type found, checking comma,
            // then slash, then semicolon. Only that one character is split on, so "A, B/C" gives A
            // and B/C.
            foreach (var word in artistList)
            {
                var tmpWord = word;
                // An artist that exactly matches an exclude entry is never split on punctuation.
                if (!handler.IsExcluded(tmpWord))
                {
                    var splitString = tmpWord;
                    var idx1 = splitString.IndexOf(',');
                    var idx2 = splitString.IndexOf('/');
                    var idx3 = splitString.IndexOf(';');

                    if (idx1 != -1)
                    {
                        var partial = splitString.Split(',').ToList();
                        for (var i = 0; i < partial.Count; i++)
                        {
                            tmpWord = partial[i].Trim();
                            // The very first piece overall gets an empty connector. The first
                            // piece of a later artist keeps that artist's command, and further
                            // pieces get a comma. Empty pieces, such as those left by a trailing
                            // comma, are kept.
                            if (cmdParts.Count == 0) cmdParts.Add(string.Empty);
                            else
                            {
                                if (i == 0) cmdParts.Add(commandList[index]);
                                else cmdParts.Add(",");
                            }

                            artistParts.Add(tmpWord.Trim());
                        }
                    }
                    else if (idx2 != -1)
                    {
                        // Same as the comma case, except that later pieces keep "/" as their
                        // connector.
                        var partial = splitString.Split('/').ToList();
                        for (var i = 0; i < partial.Count; i++)
                        {
                            tmpWord = partial[i].Trim();
                            if (cmdParts.Count == 0) cmdParts.Add(string.Empty);
                            else
                            {
                                if (i == 0) cmdParts.Add(commandList[index]);
                                else cmdParts.Add("/");
                            }

                            artistParts.Add(tmpWord.Trim());
                        }
                    }
                    else if (idx3 != -1)
                    {
                        // Semicolon pieces are rejoined with a comma as their connector, not a
                        // semicolon.
                        var partial = splitString.Split(';').ToList();
                        for (var i = 0; i < partial.Count; i++)
                        {
                            tmpWord = partial[i].Trim();
                            if (cmdParts.Count == 0) cmdParts.Add(string.Empty);
                            else
                            {
                                if (i == 0) cmdParts.Add(commandList[index]);
                                else cmdParts.Add(",");
                            }

                            artistParts.Add(tmpWord.Trim());
                        }
                    }
                    else
                    {
                        // index follows the position in the old artistList, because the new lists
                        // can grow by more than one entry per artist.
                        cmdParts.Add(commandList[index]);
                        artistParts.Add(artistList[index].Trim());
                    }
                }
                else
                {
                    cmdParts.Add(commandList[index]);
                    artistParts.Add(artistList[index].Trim());
                }

                index++;
            }

            // Both lists are replaced together, which keeps them equal in length: one connector
            // per artist piece.
            artistList = new List<string>(artistParts);
            commandList = new List<string>(cmdParts);
        }
    }
}
