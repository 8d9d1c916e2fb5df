/*
 * Declares the auto-enqueue modes and an async contract that takes settings, a current id and a
 * user id, and returns a list of ints.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Abstractions.Interfaces
{
    public enum AutoEnqueueModes
    {
        /// <summary>
        /// None is 0, and each later member counts on by one in declaration order.
        /// </summary>
        None = 0,
        AddRandomAlbum,
        AddRandomTracksFromSameArtist,
        AddRandomTracksFromSameGenre,
        AddRandomTracksFromSameReleaseYear,
        AddRandomTracks,
        AddSimilarTracks,
        AddFromSmartPlaylist,
        Shuffle_Complete_Database
    }

    public interface IAutoEnqueue
    {
        Task<List<int>> AutoEnqueueTracks(IAutoEnqueueSettings settings, int currentId, int userId);
    }
}
