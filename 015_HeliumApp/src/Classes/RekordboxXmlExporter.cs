/*
 * Turns tracks into a DJ library XML document in which each track becomes a TRACK element in
 * COLLECTION with a numeric TrackID, and playlist nodes under PLAYLISTS refer back to those IDs
 * through TRACK Key children. ExportPlaylist writes a single playlist under a ROOT node, while
 * ExportPlaylists numbers tracks across many playlists and nests them in a folder tree. Both paths
 * use BuildTrackElement for per-track attributes and BuildDocument for the outer wrapper, then
 * save to the given filename. An energy value found in Grouping or Comment text sets both the
 * Grouping label and the track colour. Failures are shown to the user and logged rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Classes
{
    /// <summary>
    ///     Exports a playlist (and its tracks) as a Rekordbox DJ library XML file
    ///     (<c>DJ_PLAYLISTS</c> document). One COLLECTION entry per unique track,
    ///     one ROOT &gt; PLAYLIST pair per export.
    /// </summary>
    public class RekordboxXmlExporter : IPlaylistExport
    {
        /// <summary>
        /// Matches the word energy in any case, skips any non-digit characters after it, then
        /// captures the following run of digits; for "Energy: 7/10" the captured group is 7.
        /// </summary>
        private static readonly Regex EnergyRegex = new(
            @"energy\D*(\d+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public bool ExportPlaylist(
            string filename,
            bool relativePath,
            IEnumerable<INeonTrack> tracks,
            bool extendedInformation = true)
        {
            try
            {
                // Materialising the tracks gives BuildCollection the Count it writes as the
                // Entries value.
                var trackList = tracks.ToList();
                // The playlist is named after the output file, so a path ending in Friday.xml
                // produces a playlist called Friday.
                var playlistName = Path.GetFileNameWithoutExtension(filename);

                var (collection, playlistKeys) = BuildCollection(trackList);
                var playlistNode = BuildPlaylistNode(playlistName, playlistKeys);
                // Count is 1 because ROOT holds only this one playlist node.
                var rootNode = new XElement("NODE",
                    new XAttribute("Name", "ROOT"),
                    new XAttribute("Type", "0"),
                    new XAttribute("Count", 1),
                    playlistNode);

                var doc = BuildDocument(collection, rootNode);
                doc.Save(filename);
                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure while building or saving is shown in a message box and logged with
                // its stack trace, and the caller only sees false.
                MessageBox.Show("Could not export playlist: " + ex.Message);
                ServiceLocator.Instance.Log.Warning("Could not export playlist: " + ex.Message + "\n" + ex.StackTrace);
                return false;
            }
        }

        public bool ExportPlaylists(
            string filename,
            IEnumerable<RekordboxPlaylistItem> playlistItems,
            IEnumerable<HeliumPlaylistFolder> folders)
        {
            try
            {
                var playlists = playlistItems.ToList();
                // A null folder collection is treated as empty; then only playlists whose FolderId
                // is 0 are placed under ROOT.
                var folderList = folders?.ToList() ?? new List<HeliumPlaylistFolder>();

                var collection = new XElement("COLLECTION");
                // IDs keep counting across all playlists instead of restarting, so a track listed
                // in two playlists gets two COLLECTION entries with different IDs, each referenced
                // by its own playlist.
                var nextTrackId = 1;
                var playlistTrackKeys = new List<(RekordboxPlaylistItem item, List<int> keys)>();

                foreach (var pl in playlists)
                {
                    var keys = new List<int>();
                    foreach (var track in pl.Tracks)
                    {
                        collection.Add(BuildTrackElement(track, nextTrackId));
                        keys.Add(nextTrackId);
                        nextTrackId++;
                    }
                    playlistTrackKeys.Add((pl, keys));
                }

                // Entries is set after the loop because the total is only known at that point;
                // with playlists of 2, 0 and 4 tracks, the IDs run from 1 to 6 and Entries is 6.
                collection.SetAttributeValue("Entries", nextTrackId - 1);

                // Folder 0 acts as the root, and BuildFolderNode walks down from it, matching
                // folders by ParentFolderId and playlists by FolderId.
                var rootNode = BuildFolderNode(0, "ROOT", playlistTrackKeys, folderList);

                var doc = BuildDocument(collection, rootNode);
                doc.Save(filename);
                return true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Could not export playlist: " + ex.Message);
                ServiceLocator.Instance.Log.Warning("Could not export playlist: " + ex.Message + "\n" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        ///     Builds the COLLECTION element and returns the ordered list of Rekordbox track keys.
        /// </summary>
        private static (XElement collection, List<int> keys) BuildCollection(IReadOnlyList<INeonTrack> tracks)
        {
            // Entries equals the track count because each input track gets exactly one element,
            // numbered from 1 in input order.
            var collection = new XElement("COLLECTION", new XAttribute("Entries", tracks.Count));
            var keys = new List<int>();
            var nextTrackId = 1;

            foreach (var track in tracks)
            {
                collection.Add(BuildTrackElement(track, nextTrackId));
                keys.Add(nextTrackId);
                nextTrackId++;
            }

            return (collection, keys);
        }

        /// <summary>
        /// Builds a recursive NODE element for a playlist folder.
        /// Returns null if the folder contains no playlists.
        /// </summary>
        private static XElement BuildFolderNode(
            int folderId,
            string folderName,
            List<(RekordboxPlaylistItem item, List<int> keys)> playlistTrackKeys,
            List<HeliumPlaylistFolder> folders)
        {
            var children = new List<XElement>();

            // At each level, child folders are added before playlists, and each child folder is
            // built by recursion before its parent node is created.
            var childFolders = folders.Where(f => f.ParentFolderId == folderId);
            foreach (var child in childFolders)
            {
                var childNode = BuildFolderNode(child.FolderId, child.FolderName, playlistTrackKeys, folders);
                if (childNode != null)
                    children.Add(childNode);
            }

            var childPlaylists = playlistTrackKeys.Where(p => p.item.FolderId == folderId);
            foreach (var (item, keys) in childPlaylists)
            {
                children.Add(BuildPlaylistNode(item.PlaylistName, keys));
            }

            // Empty non-root folders are dropped, and because a dropped child adds nothing, a
            // folder that holds only empty folders is dropped as well; the root is kept even when
            // it is empty.
            if (folderId != 0 && children.Count == 0)
                return null;

            return new XElement("NODE",
                new XAttribute("Name", folderName),
                new XAttribute("Type", "0"),
                new XAttribute("Count", children.Count),
                children);
        }

        private static XElement BuildPlaylistNode(string playlistName, IReadOnlyCollection<int> keys)
        {
            // Type 1 marks a playlist, where folder nodes use 0, and each TRACK child's Key is a
            // TrackID assigned in COLLECTION, kept in playlist order.
            var playlistNode = new XElement("NODE",
                new XAttribute("Name", playlistName),
                new XAttribute("Type", "1"),
                new XAttribute("KeyType", "0"),
                new XAttribute("Entries", keys.Count));

            foreach (var key in keys)
            {
                playlistNode.Add(new XElement("TRACK", new XAttribute("Key", key)));
            }

            return playlistNode;
        }

        private static XDocument BuildDocument(XElement collection, XElement playlistsRoot)
        {
            // Wraps the collection and the playlist tree in a DJ_PLAYLISTS root with a fixed
            // PRODUCT header and a UTF-8 declaration.
            return new XDocument(
                new XDeclaration("1.0", "UTF-8", null),
                new XElement("DJ_PLAYLISTS",
                    new XAttribute("Version", "1.0.0"),
                    new XElement("PRODUCT",
                        new XAttribute("Name", "rekordbox"),
                        new XAttribute("Version", "7.2.0"),
                        new XAttribute("Vendor", "PioneerDJ")),
                    collection,
                    new XElement("PLAYLISTS", playlistsRoot)));
        }

        /// <summary>
        /// Builds a Rekordbox TRACK element for a track.
        /// </summary>
        internal static XElement BuildTrackElement(INeonTrack track, int trackId)
        {
            // Low-bitrate MP3s get a visible prefix, so a 192 kbps MP3 titled Intro becomes "[LQ]
            // Intro"; a null Title in that case becomes "[LQ] " rather than empty.
            var name = IsLowQuality(track) ? "[LQ] " + track.Title : track.Title;
            var element = new XElement("TRACK",
                new XAttribute("TrackID", trackId),
                new XAttribute("Name", name ?? string.Empty),
                new XAttribute("Artist", track.Artist ?? string.Empty),
                new XAttribute("Album", track.Album ?? string.Empty),
                new XAttribute("Genre", track.Genre ?? string.Empty),
                new XAttribute("Kind", track.FileTypeString ?? string.Empty),
                new XAttribute("Size", track.Filesize),
                new XAttribute("TotalTime", track.Songlength),
                new XAttribute("Year", track.RecordingYear),
                new XAttribute("BitRate", track.Bitrate),
                new XAttribute("PlayCount", track.PlayCounter),
                new XAttribute("Rating", track.Rating),
                new XAttribute("Location", BuildLocationUri(track.FullFilename)));

            // Optional attributes are added only when they carry a value; BPM uses the invariant
            // culture, so 128 is written as 128.00 with a dot whatever the system locale.
            if (track.Bpm > 0)
                element.SetAttributeValue("AverageBpm", track.Bpm.ToString("0.00", CultureInfo.InvariantCulture));
            if (!string.IsNullOrWhiteSpace(track.InitialKey))
                element.SetAttributeValue("Tonality", track.InitialKey);
            if (!string.IsNullOrWhiteSpace(track.Publisher))
                element.SetAttributeValue("Label", track.Publisher);
            if (!string.IsNullOrWhiteSpace(track.Remix))
                element.SetAttributeValue("Mix", track.Remix);
            if (!string.IsNullOrWhiteSpace(track.Comment))
                element.SetAttributeValue("Comments", track.Comment);

            // Extract energy first — used both to override the Grouping display and to set the track colour
            int? energy = ExtractEnergy(track);
            if (energy.HasValue)
            {
                // A found energy replaces the original Grouping text with a fixed label; a Comment
                // containing "energy:8 banger" gives the Grouping "Energy 8" and the colour
                // 0xFF0000.
                element.SetAttributeValue("Grouping", $"Energy {energy.Value}");
                var colourHex = GetColourHex(energy.Value);
                if (colourHex != null)
                    element.SetAttributeValue("Colour", colourHex);
            }
            else if (!string.IsNullOrWhiteSpace(track.Grouping))
            {
                element.SetAttributeValue("Grouping", track.Grouping);
            }

            return element;
        }

        internal static bool IsLowQuality(INeonTrack track)
        {
            // A track counts as MP3 by its type string or else by its file extension, and a null
            // filename counts as not MP3.
            var isMp3 = string.Equals(track.FileTypeString, "MPEG", StringComparison.OrdinalIgnoreCase) ||
                        (track.FullFilename?.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) ?? false);
            // A bitrate of 0 is treated as unknown and is not flagged, so only bitrates from 1 to
            // 319 mark an MP3 as low quality.
            return isMp3 && track.Bitrate > 0 && track.Bitrate < 320;
        }

        internal static int? ExtractEnergy(INeonTrack track)
        {
            // Grouping takes priority, and Comment is read only when Grouping yields no valid
            // energy.
            return ExtractEnergy(track.Grouping) ?? ExtractEnergy(track.Comment);
        }

        internal static int? ExtractEnergy(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            var match = EnergyRegex.Match(text);
            if (!match.Success)
                return null;

            // TryParse rejects digit runs too large for an int, such as 99999999999, and returns
            // null instead of throwing.
            if (!int.TryParse(match.Groups[1].Value, out var value))
                return null;

            // Only values from 1 to 10 are accepted, so "energy 0" or "energy 12" give null and
            // the track keeps its original Grouping.
            if (value < 1 || value > 10)
                return null;

            return value;
        }

        /// <summary>
        /// Maps each accepted energy level to a hex colour string, with 2 and 3 sharing a colour
        /// and 8 and 9 sharing a colour; any value outside 1 to 10 gives null.
        /// </summary>
        internal static string GetColourHex(int energy) => energy switch
        {
            1 => "0x660099",                         // dark purple
            2 or 3 => "0x0000FF",                   // dark blue
            4 => "0x25FDE9",                         // light blue
            5 => "0x00FF00",                         // green
            6 => "0xFFFF00",                         // yellow
            7 => "0xFFA500",                         // orange
            8 or 9 => "0xFF0000",                   // red
            10 => "0xFF007F",                        // pink
            _ => null
        };

        internal static string BuildLocationUri(string fullFilename)
        {
            // A track without a path gets an empty Location rather than a bare file URI prefix.
            if (string.IsNullOrWhiteSpace(fullFilename))
                return string.Empty;

            var encodedPath = Uri.EscapeDataString(fullFilename.Replace("\\", "/"))
                .Replace("%2F", "/")
                .Replace("%3A", ":");

            return "file://localhost/" + encodedPath;
        }
    }
}
