using BrateRix.Abstractions.Entities;

namespace Helium.App.Classes
{
    /// <summary>
    /// Reads the answer to a CDDB "read" command (an xmcd entry: a status line, "#" comments, KEY=value lines,
    /// ended by ".") into an album. DTITLE is "Artist / Album"; a TTITLEn of "Artist / Title" (a various-artists
    /// disc) gives the track its own artist. A key may repeat, its values joined, as long values are split over lines.
    /// </summary>
    public static class FreeDbParser
    {
        public static PluginAlbumInformation ParseData(string data)
        {
            var album = new PluginAlbumInformation();
            if (string.IsNullOrEmpty(data) || !data.StartsWith("210"))
                return album;

            var values = new Dictionary<string, string>();
            foreach (string rawLine in data.Split('\n').Skip(1))
            {
                string line = rawLine.TrimEnd('\r');
                if (line == ".")
                    break;
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq <= 0)
                    continue;

                string key = line.Substring(0, eq);
                values[key] = values.TryGetValue(key, out string before) ? before + line.Substring(eq + 1) : line.Substring(eq + 1);
            }

            (string artist, string title) = SplitArtist(values.GetValueOrDefault("DTITLE", string.Empty), string.Empty);
            album.Artist = artist;
            album.AlbumArtist = artist;
            album.Title = title;
            album.Genre = values.GetValueOrDefault("DGENRE", string.Empty);
            if (int.TryParse(values.GetValueOrDefault("DYEAR"), out int year))
                album.ReleaseYear = year;

            var tracks = new List<PluginTrackInformation>();
            for (int i = 0; values.TryGetValue("TTITLE" + i, out string trackTitle); i++)
            {
                (string trackArtist, string name) = SplitArtist(trackTitle, artist);
                tracks.Add(new PluginTrackInformation
                {
                    Title = name,
                    Artist = trackArtist,
                    Album = album.Title,
                    AlbumArtist = artist,
                    Genre = album.Genre,
                    ReleaseYear = album.ReleaseYear,
                    CurrentTrack = i + 1,
                    CurrentCd = 1,
                    TotalCds = 1
                });
            }

            foreach (PluginTrackInformation track in tracks)
                track.TotalTracks = tracks.Count;
            album.TrackList = tracks;
            return album;
        }

        private static (string Artist, string Title) SplitArtist(string value, string defaultArtist)
        {
            int separator = value.IndexOf(" / ", StringComparison.Ordinal);
            return separator < 0
                ? (defaultArtist, value.Trim())
                : (value.Substring(0, separator).Trim(), value.Substring(separator + 3).Trim());
        }
    }
}
