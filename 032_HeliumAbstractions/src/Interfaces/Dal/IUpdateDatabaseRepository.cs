/*
 * Writes per-detail data during a library update. Genre and label managers can be reset, and
 * ratings, genres and labels are created from item lists. One subtrack's values, with its detail,
 * album and position ids, fill a DataRow of the given table.
 */
using System.Data;
using System.Collections.Generic;

using ZalreLia.Abstractions.Interfaces;

using Helium.Abstractions.Models;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IUpdateDatabaseRepository
    {
        void ResetGenreManager();

        void ResetLabelManager();


        // Create or update details for the given items
        void AddRatings(List<DetailRatingItem> detailRatingList);


        void CreateGenreEntries(List<DetailGenreItem> genreDetailList);


        void CreateLabelEntries(List<DetailLabelItem> labelDetailList);

        void SetGenericSubtrackData(DataRow row, IIMAudioFile audioFile, ISubtrack track, int iterator, DataTable dataTable, int totalTracks, int detailId, int totalArtists, string album, int offset, int albumId, IIMAudioFile parentFile);

    }
}
