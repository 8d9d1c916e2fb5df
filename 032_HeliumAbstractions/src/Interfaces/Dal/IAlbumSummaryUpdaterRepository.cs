/*
 * Declares how one album's summary is recalculated by id, with optional default artist, sort order
 * and subtitle.
 */
using System;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IAlbumSummaryUpdaterRepository
    {
        void UpdateAlbumSummaryById(int albumId, DateTime? addedDate, bool fromAdd, string defAlbumArtist = "", string defAlbumSortOrder = "", bool isVariousArtists = false, string defAlbumSubtitle = "");
    }
}
