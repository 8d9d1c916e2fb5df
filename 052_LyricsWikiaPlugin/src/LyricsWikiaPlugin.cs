/*
 * Fetches a song's lyrics page from a wiki site and extracts the lyric text. GetLyrics builds the
 * page URL from artist and title and downloads it on a background task. It then cuts out the
 * lyricbox div and splits it into lines. ParseLine decodes each line's numeric character
 * references, and the result goes to the callback. Download errors and parsing failures end the
 * call without invoking the callback.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;

namespace LyricsWikiaPlugin
{
    public class LyricsWikiaPlugin : IPlugin, ILyrics
    {
        public string Name { get { return "LyricsWikia Plugin"; } }
        public string Version { get { return "1.0"; } }

        /// <summary>
        /// Root of the lyrics site; HELIUM_LYRICWIKI_URL points it elsewhere (e.g. a local stand-in server).
        /// </summary>
        public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_LYRICWIKI_URL") ?? "http://lyrics.wikia.com";

        static string ParseLine(string data)
        {
            var res = new StringBuilder();
            var splitted = data.Split(';');

            foreach (var item in splitted)
            {
                int num;
                if (int.TryParse(item.Replace("&#", string.Empty), out num))
                {
                    // Each ';'-separated piece that parses as a number after removing "&#" becomes
                    // one UTF-16 unit, e.g. "&#72;&#105;" gives "Hi"; pieces that fail to parse,
                    // such as named entities or plain text, are dropped.
                    res.Append((char)num);
                }
            }

            return res.ToString();
        }

        static string EscapeArg(string data)
        {
            // Only spaces are replaced, so "Let It Be" becomes "Let_It_Be"; every other character
            // goes into the URL unchanged.
            return data.Replace(" ", "_");
        }

        public async Task GetLyrics(PluginLyricsInput input, CancellationToken ct, Action<PluginLyricsResult> updateAction)
        {
            var artist = EscapeArg(input.Artist);
            var track = EscapeArg(input.Title);

            // TrimEnd avoids a double slash when BaseUrl ends with '/'; "The Beatles" and "Let It
            // Be" give BaseUrl + "/wiki/The_Beatles:Let_It_Be".
            var url = BaseUrl.TrimEnd('/') + "/wiki/" + artist + ":" + track;
            var wc = new WebClient();
            string data = string.Empty;
            // The blocking download runs on a thread-pool task. A cancelled token surfaces as an
            // exception from this await, which no try block here catches.
            await Task.Run(() =>
            {
                try
                {
                    data = wc.DownloadString(url);
                }
                catch (Exception)
                {
                }
            }, ct);

            // An empty string covers both a failed download and an empty page; either way no
            // result is reported.
            if (string.IsNullOrEmpty(data)) return;
            try
            {
                // A missing marker makes IndexOf return -1, so Substring throws and the catch
                // below ends the call silently.
                var index0 = data.IndexOf("<div class='lyricbox'", StringComparison.InvariantCultureIgnoreCase);
                var substring0 = data.Substring(index0);

                var index1 = substring0.IndexOf("</div>", StringComparison.InvariantCultureIgnoreCase);
                var substring1 = substring0.Substring(0, index1);

                // Skips past the end of the opening lyricbox tag; the lyric text ends at the first
                // nested "<div", which must exist or Substring throws.
                var start = substring1.IndexOf(">", StringComparison.InvariantCultureIgnoreCase) + 1;
                var substring2 = substring1.Substring(start);
                var end = substring2.IndexOf("<div", StringComparison.InvariantCultureIgnoreCase);
                var result = substring2.Substring(0, end);

                var sb = new StringBuilder();
                // Each "<br />" separates one lyric line; AppendLine ends every decoded line with
                // a newline, including the last.
                var splitted = result.Split(new[] { "<br />" }, StringSplitOptions.None);
                foreach (var item in splitted)
                {
                    sb.AppendLine(ParseLine(item));
                }
                // The result carries the caller's original artist and title, not the
                // underscore-escaped forms.
                updateAction(new PluginLyricsResult() { Artist = input.Artist, Title = input.Title, FoundByPlugin = Name, Lyrics = sb.ToString() });
            }
            catch
            {
            }
        }
    }
}
