/*
 * Writes ratings, genre links and label links in batches from lists of detail items, with progress
 * and cancellation set as properties. The genre and label managers can be reset separately, genres
 * also synchronously.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;

public interface IUpdateDatabaseRepository
{
    IProgressUpdater ProgressUpdater { get; set; }
    ICancellation Cancellation { get; set; }
    void ResetGenreManager();
    Task ResetGenreManagerAsync();
    Task ResetLabelManagerAsync();

    Task AddRatingsAsync(List<DetailRatingItem> detailRatingList);

    Task CreateGenreEntriesAsync(List<DetailGenreItem> genreDetailList);

    Task CreateLabelEntriesAsync(List<DetailLabelItem> labelDetailList);

    /// <summary>
    /// delete defaults to false; idType and step are plain ints.
    /// </summary>
    Task AddIdsGenericAsync(Dictionary<int, string> dict, int idType, int step, bool delete = false);
}
