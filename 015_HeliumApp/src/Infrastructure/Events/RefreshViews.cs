/*
 * Events for album deletion, file updates, view redraws and country or year filtering;
 * AlbumsDeletedEvent carries a list of ids for bulk deletion, while AlbumDeletedEvent carries just
 * one.
 */
using System.Collections.Generic;

namespace Helium.App.Infrastructure.Events
{
    public class AlbumDeletedEvent : BaseEvent
    {
        public int AlbumId { get; set; }
    }

    public class AlbumsDeletedEvent : BaseEvent
    {
        public List<int> AlbumIds { get; set; }
    }

    public class FileUpdatedEvent : BaseEvent
    {
    }

    public class RedrawAlbumViewEvent : BaseEvent
    {
    }

    public class RedrawArtistViewEvent : BaseEvent
    {
    }

    /// <summary>
    /// Events for country filtering functionality
    /// </summary>
    public class CountryFilterEvent : BaseEvent
    {
        public string Country { get; set; }
        /// <summary>
        /// The three lists are nullable, so a country filter may carry any subset of them alongside
        /// the country and TargetView.
        /// </summary>
        public IReadOnlyList<int>? AlbumIds { get; set; }
        public IReadOnlyList<int>? ArtistIds { get; set; }
        public IReadOnlyList<string>? LabelNames { get; set; }
        public CountryFilterTargetView TargetView { get; set; }
    }

    /// <summary>
    /// Event for year filtering functionality
    /// </summary>
    public class YearSelectedEvent : BaseEvent
    {
        public int Year { get; set; }
    }
}
