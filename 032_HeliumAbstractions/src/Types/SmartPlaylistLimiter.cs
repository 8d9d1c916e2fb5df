/*
 * Settings for limiting a smart playlist's result to a number of items. GetSorting turns the
 * chosen selection order into an SQL ordering fragment.
 */
using System;

namespace Helium.Abstractions.Types
{
    public class SmartPlaylistLimiter
    {
        public bool UseLimitor { get; set; }
        public int Number { get; set; }
        public LimitToType LimitToType { get; set; }
        public LimitToSelectedByType LimitToSelectedByType { get; set; }

        /// <summary>
        /// Returns a column name, followed by DESC for descending orders. For example, MostPlayed
        /// gives tblDetail.PlayCounter DESC and LeastPlayed gives the same column ascending.
        /// </summary>
        public string GetSorting()
        {
            switch (LimitToSelectedByType)
            {
                // The rating orders name a tblRating column, so the query using them must include
                // tblRating; every other order uses tblDetail.
                case LimitToSelectedByType.HighestRating:
                    return "tblRating.rating DESC";
                case LimitToSelectedByType.LowestRating:
                    return "tblRating.rating";
                case LimitToSelectedByType.Artist:
                    return "tblDetail.artist";
                case LimitToSelectedByType.Album:
                    return "tblDetail.album";
                case LimitToSelectedByType.Title:
                    return "tblDetail.title";
                case LimitToSelectedByType.Genre:
                    return "tblDetail.genre";
                case LimitToSelectedByType.MostRecentlyPlayed:
                    return "tblDetail.LastPlayed DESC";
                case LimitToSelectedByType.LeastRecentlyPlayed:
                    return "tblDetail.LastPlayed";
                case LimitToSelectedByType.MostRecentlyAdded:
                    return "tblDetail.AddedDate DESC";
                case LimitToSelectedByType.LeastRecentlyAdded:
                    return "tblDetail.AddedDate";
                case LimitToSelectedByType.MostPlayed:
                    return "tblDetail.PlayCounter DESC";
                case LimitToSelectedByType.LeastPlayed:
                    return "tblDetail.PlayCounter";
                case LimitToSelectedByType.InitialKey:
                    return "tblDetail.tkey";
                // Random and any unlisted value both give an empty string, so no ordering column
                // is supplied.
                case LimitToSelectedByType.Random:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }
    }
}
