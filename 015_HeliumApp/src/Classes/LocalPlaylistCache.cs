/*
 * Keeps playlists, playlist names by id and a map from track to playlist names in static state.
 * All three are reloaded through the playlist business service when the resolved playlist state
 * reports itself dirty. Only Playlists() triggers a refresh, so PlaylistNames and TrackToPlaylists
 * hold whatever its last refresh loaded.
 */
using Helium.App.Infrastructure;
using Helium.App.Models.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.App.Classes
{
    /// <summary>
    /// Caches loaded playlists to be able to perform filtering without reloading
    /// </summary>
    public static class LocalPlaylistCache
    {
        private static List<HeliumPlaylist>? InternalPlaylists { get; set; }
        public static async Task<List<HeliumPlaylist>> Playlists()
        {
            var stateManager = Infrastructure.Bootstrapper.ServiceLocator.Instance.Resolve<Dal.Interfaces.IHeliumPlaylistState>();
            // The dirty flag is cleared only after the refresh completes; if the refresh throws,
            // the flag stays set and the next call tries again.
            if (stateManager.IsDirty)
            {
                await RefreshPlaylists();
                stateManager.IsDirty = false;
            }
            return InternalPlaylists;
        }


        private static Dictionary<int, string>? InternalPlaylistNames { get; set; }
        public static Dictionary<int, string>? PlaylistNames => InternalPlaylistNames;



        private static List<PlaylistLookup> InternalAllPlaylistLookups { get; set; }
        private static Dictionary<int, HashSet<string>> InternalTrackToPlaylists { get; set; }
        public static Dictionary<int, HashSet<string>> TrackToPlaylists => InternalTrackToPlaylists;

        private static async Task RefreshPlaylists()
        {
            var pb = Infrastructure.Bootstrapper.ServiceLocator.Instance.PlaylistBusiness;
            var playlists = await pb.GetPlaylistsAsync();


            var mPlaylistNames = new Dictionary<int, string>();
            foreach (var playlist in playlists)
            {
                mPlaylistNames[playlist.PlaylistId] = playlist.Name;
            }

            // The lookups must be stored before MapTracksToPlaylists runs, because that method
            // reads them from the static property.
            InternalAllPlaylistLookups = await pb.GetAllPlaylistLookupsAsync();
            InternalTrackToPlaylists = MapTracksToPlaylists(mPlaylistNames);
            InternalPlaylistNames = mPlaylistNames;
            InternalPlaylists = playlists;

        }

        private static Dictionary<int, HashSet<string>> MapTracksToPlaylists(Dictionary<int, string> playlistNames)
        {
            var map = new Dictionary<int, HashSet<string>>();
            // Maps detail id to playlist names and skips lookups whose playlist has no name entry;
            // the set drops repeats. For example, detail 10 in playlists 1 "A" and 2 "B" maps to
            // {A, B}.
            foreach (var lookup in InternalAllPlaylistLookups)
            {
                if (playlistNames.ContainsKey(lookup.PlaylistId))
                {
                    if (!map.ContainsKey(lookup.DetailId))
                        map[lookup.DetailId] = [];

                    map[lookup.DetailId].Add(playlistNames[lookup.PlaylistId]);
                }
            }
            return map;
        }
    }
}
