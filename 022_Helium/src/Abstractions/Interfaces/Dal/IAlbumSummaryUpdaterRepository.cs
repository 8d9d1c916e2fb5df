/*
 * Contract for updating one album's summary on a connection the caller opens, with optional
 * defaults for album artist, sort order, subtitle and the various-artists flag.
 */
using System;
using System.Data;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IAlbumSummaryUpdaterRepository
    {
        void UpdateAlbumSummaryById(int albumId, DateTime? addedDate, bool fromAdd, byte itemType, IDbConnection con, string defAlbumArtist = "", string defAlbumSortOrder = "", bool isVariousArtists = false, string defAlbumSubtitle = "");

    }
}
