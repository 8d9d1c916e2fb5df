/*
 * Looks up album metadata on a CDDB server from a list of track lengths. GetAlbumFromFiles adds a
 * 2-second lead-in to the song lengths, builds a TOC string headed by a disc id, and posts a query
 * command. A single-match or multiple-match reply yields one match line, chosen through a
 * selection window when verbose and several lines come back. Its category and id drive a read
 * command, whose text FreeDbParser turns into album information. A failed request gives an empty
 * string, which matches neither status prefix, so the lookup returns an empty album with false.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System;
using BrateRix.Abstractions.Entities;
using System.Linq;
using Helium.App.Models.Types;
using System.Net.Http.Json;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Dialogs;

namespace Helium.App.Classes
{
    public class FreeDbTocGenerator
    {
        /// <summary>The CDDB server's address; HELIUM_FREEDB_URL points it elsewhere (e.g. a server on this machine).</summary>
        public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_FREEDB_URL") ?? "http://gnudb.gnudb.org/~cddb/cddb.cgi";
        /// <summary>
        /// CDDB status code for an exact match, with the match on the same line.
        /// </summary>
        private const string CDDB_OK = "200";
        /// <summary>
        /// CDDB status code for inexact matches, listed one per line and ended by a "." line.
        /// </summary>
        private const string CDDB_MULTIPLE = "211";
        /// <summary>
        /// Sums the decimal digits of n, e.g. 182 gives 1+8+2 = 11; zero or negative n gives 0.
        /// </summary>
        private static int cddb_sum(int n)
        {
            int ret = 0;
            for (; n > 0; n /= 10)
            {
                ret += n % 10;
            }
            return ret;
        }

        /// <summary>
        /// Sums the first iter durations, which is the start time of the entry at index iter; e.g.
        /// [2,180,200] with iter 2 gives 182.
        /// </summary>
        private static int CalcOfs(List<int> durations, int iter)
        {
            if (iter == 0)
                return 0;

            var ret = 0;
            for (var i = 1; i <= iter; ++i)
            {
                var x = durations[i - 1];
                ret += x;
            }

            return ret;
        }
        private static string BuildInitialCommand(string toc)
        {
            var sb = new StringBuilder();
            // The TOC already uses '+' as its separator, which stands for a space in a
            // form-encoded body.
            sb.Append("cmd=cddb+query+");
            sb.Append(toc);
            sb.Append("&hello=test+abc.company+FreedbDemo+1.0&proto=6");
            return sb.ToString();
        }

        private static async Task<string> ExecuteCommand(string url, string command)
        {
            var content = new StringContent(command, Encoding.UTF8, "application/x-www-form-urlencoded");
            string result = string.Empty;
            // A client is created and disposed for every request.
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var response = await client.PostAsync(url, content);
                    if (response.IsSuccessStatusCode)
                        result = await response.Content.ReadAsStringAsync();
                    else
                        ServiceLocator.Instance.Log.Warning($"Could not read freedb data: {response.StatusCode}");
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("Could not read freedb data: " + ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Skips the status line, blank lines and the "." terminator, and keeps the remaining lines
        /// untrimmed.
        /// </summary>
        private static List<string> GetResultFromMultiple(string data)
        {
            string[] lines = data.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            if (lines.Length <= 1)
                return new List<string>();

            List<string> matches = new List<string>();
            for (int i = 1; i < lines.Length; i++)
            {
                string value = lines[i].Trim();
                if (value != "." && !string.IsNullOrEmpty(value))
                    matches.Add(lines[i]);
            }
            return matches;
        }
        /// <summary>
        /// Uses the first two space-separated tokens of a match line, the category and the disc id.
        /// </summary>
        private static string GetReadCommand(string data)
        {
            var newData = data.Split(' ');
            var sb = new StringBuilder();
            sb.Append("cmd=cddb+read+");
            sb.Append(newData[0]);
            sb.Append("+");
            sb.Append(newData[1]);
            sb.Append("&hello=test+abc.company+FreedbDemo+1.0&proto=6");
            return sb.ToString();
        }

        /// <summary>
        /// durations[0] is the lead-in and each later entry is one track in seconds. For
        /// [2,180,200] the track starts are 2 and 182 seconds, giving frame offsets 150 and 13650
        /// at 75 frames per second and a digit checksum of 2+11 = 13. The total is 382 seconds, so
        /// the result is "0d017c02+2+150+13650+382".
        /// </summary>
        private static string GetTocFromDurationList(List<int> durations)
        {
            int offset = 0;
            int checksum = 0;
            string toc = (durations.Count - 1).ToString();
            for (int index = 0; index < durations.Count - 1; ++index)
            {
                // Adding an entry to the sum of the entries before it gives the sum of the first
                // index+1 entries, i.e. the start of track index+1.
                int start = durations[index] + CalcOfs(durations, index);
                int minutes = start / 60;
                int seconds = start % 60;
                offset = (minutes * 60 + seconds) * 75;
                int sum = cddb_sum(minutes * 60 + seconds);
                checksum += sum;
                toc = toc + "+" + offset;
            }

            int iter = durations.Count - 1;
            int total = durations.Last() + CalcOfs(durations, iter);
            int totalMinutes = total / 60;
            int totalSeconds = total % 60;
            // The final field is the total length in seconds, not in frames.
            offset = totalMinutes * 60 + totalSeconds;
            string fullToc = toc + "+" + offset;

            int length = totalMinutes * 60 + totalSeconds - 2;
            // The disc id packs the checksum mod 255 into the top byte, the length minus the
            // lead-in into the middle 16 bits and the track count into the low byte.
            uint discId = (uint)((int)((uint)checksum % 255u << 24) | length << 8 | iter);
            return $"{discId:x8}" + "+" + fullToc;
        }
        public static async Task<(PluginAlbumInformation, bool)> GetAlbumFromFiles(List<HeliumTrack> tracks, bool verbose)
        {
            // The 2-second lead-in makes the first track start at frame 150.
            List<int> toc = new List<int> { 2 };
            toc.AddRange(tracks.Select(x => x.Songlength));


            var freeDbString = BuildInitialCommand(GetTocFromDurationList(toc));
            var initialResult = await ExecuteCommand(BaseUrl, freeDbString);
            var match = string.Empty;
            if (initialResult.StartsWith(CDDB_OK))
            {
                // Drops the status code so the line starts with the category and disc id.
                match = initialResult.Substring(CDDB_OK.Length).Trim();
            }
            else if (initialResult.StartsWith(CDDB_MULTIPLE))
            {
                List<string> result = GetResultFromMultiple(initialResult);
                // When verbose, a single match is taken directly and several open the selection
                // window, where cancelling ends the lookup with false.
                if (verbose ) 
                {
                    if(result.Count == 1)
                    {
                        match = result.First();
                    }
                    else
                    {
                        var (selectMatch, ret) = SelectFreeDbResultWindow.SelectMatch(result);
                        if (!ret)
                            return (new PluginAlbumInformation(), false);

                        match = selectMatch;
                    }
                }
                else
                {
                    match = result.First();
                }
            }
            else
            {
                return (new PluginAlbumInformation(), false);
            }

            var readCommand = GetReadCommand(match);
            var readResult = await ExecuteCommand(BaseUrl, readCommand);
            return (FreeDbParser.ParseData(readResult), true);
        }
    }
}
