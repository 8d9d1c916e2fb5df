/*
 * Holds what a Neon script can reach: the remote-call and database services given at construction,
 * and the track, album and artist collections pushed in through the Set methods. It also keeps a
 * selected album and a return message, and reports progress by storing text and raising an event.
 * Call SetTracks before reading DistinctTracks, since that getter enumerates Tracks directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NeonScripting;
using NeonScripting.Models;

namespace Helium.App.Classes
{
    public class NeonScriptHost : INeonScriptHost
    {
        private readonly string _name;

        public EventHandler OnProgressUpdate { get; set; }
        public string ProgressText { get; set; }

        public NeonScriptHost(INeonRemoteCalls remoteCalls, INeonScriptDatabase neonScriptDatabase)
        {
            RemoteCalls = remoteCalls;
            Database = neonScriptDatabase;
            _name = "Neon";
        }

        public void SetTracks(IEnumerable<NeonScriptTrack> tracks)
        {
            Tracks = tracks;
        }

        public void SetAlbums(IEnumerable<NeonScriptAlbum> albums)
        {
            Albums = albums;
        }

        public void SetArtists(IEnumerable<NeonScriptArtist> artists)
        {
            Artists = artists;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public INeonScriptDatabase Database { get; }

        public INeonRemoteCalls RemoteCalls { get; }

        public IEnumerable<NeonScriptTrack> Tracks { get; private set; }

        public IEnumerable<NeonScriptTrack> DistinctTracks
        {
            get
            {
                // Rebuilt on every read, so each access returns a new list.
                var distinctTracks = new List<NeonScriptTrack>();
                foreach (var track in Tracks)
                {
                    // Keeps the first track per FullFilename, compared ignoring case, in original
                    // order; "A.mp3" then "a.MP3" yields only the first. Each track scans the list
                    // so far, so cost grows quadratically.
                    if (distinctTracks.FirstOrDefault(x => x.FullFilename.Equals(track.FullFilename, StringComparison.InvariantCultureIgnoreCase)) == null) // not found
                    {
                        distinctTracks.Add(track);
                    }
                }
                return distinctTracks;
            }
        }

        public IEnumerable<NeonScriptAlbum> Albums { get; private set; }

        public IEnumerable<NeonScriptArtist> Artists { get; private set; }

        public NeonScriptAlbum SelectedAlbum { get; set; }

        public NeonApiVersion ApiVersion
        {
            get { return NeonApiVersion.Version1_0; }
        }

        public Action<NeonScriptEventTypes> NeonEvent { get; set; }

        public void UpdateProgress(string status)
        {
            ProgressText = status;
            // ProgressText is set first so handlers read the new status; with no subscribers
            // nothing is raised.
            OnProgressUpdate?.Invoke(this, EventArgs.Empty);
        }

        public string ReturnMessage { get; set; }
    }
}
