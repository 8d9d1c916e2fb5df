/*
 * Recomputes one album's summary on a connection the caller already holds. The optional album
 * artist, sort order and subtitle default to empty, and various-artists to false.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Models;

public interface IAlbumSummaryUpdaterRepository
{
    Task UpdateAlbumSummaryByIdAsync(int albumId, DateTime? addedDate, bool fromAdd, byte itemType, IConnection con, string defAlbumArtist = "", string defAlbumSortOrder = "", bool isVariousArtists = false, string defAlbumSubtitle = "");
}
