/*
 * Contract for the bulk-update step. With bound progress and cancellation hooks, it writes ratings
 * and the genre and label links for detail items, resets the genre and label managers, and adds
 * ids per type.
 */
using Helium.Abstractions.Models;
using System.Collections.Generic;
using System.Data;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IUpdateDatabaseRepository
    {
        IProgressUpdater ProgressUpdater { get; set; }
        ICancellation Cancellation { get; set; }

        void ResetGenreManager();
        void ResetLabelManager();
        void AddRatings(List<DetailRatingItem> detailRatingList);
        void CreateGenreEntries(List<DetailGenreItem> genreDetailList);
        void CreateLabelEntries(List<DetailLabelItem> labelDetailList);
        void AddIdsGeneric(Dictionary<int, string> dict, int idType, int step, bool delete = false);

        /// <summary>
        /// Fills one DataRow for a subtrack from the audio file, the track and its parent file;
        /// detail id, album id, counts and offset all come in as arguments.
        /// </summary>
        void SetGenericSubtrackData(DataRow row, IIMAudioFile audioFile, ISubtrack track, int iterator, DataTable dataTable, int totalTracks, int detailId, int totalArtists, string album, int offset, int albumId, IIMAudioFile parentFile);
    }
}
