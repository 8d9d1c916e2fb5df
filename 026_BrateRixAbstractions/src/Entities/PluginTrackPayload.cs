using BrateRix.Abstractions.Entities.Enums;
using System.Collections.Generic;

namespace BrateRix.Abstractions.Entities
{
    /// <summary>
    /// Track details a plugin returns. ReleaseType is an int rather than the enum, so callers cast
    /// values of PluginReleaseTypes; Unknown, the first member, is 0.
    /// </summary>
    public class PluginTrackPayload
    {
        /// <summary>
        /// Gets or sets the track number.
        /// </summary>
        public int TrackNumber { get; set; }

        /// <summary>
        /// Gets or sets the track artist.
        /// </summary>
        public string Artist { get; set; }

        /// <summary>
        /// Gets or sets the track title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the track duration in milliseconds.
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        /// Gets or sets the track's catalog number.
        /// </summary>
        public string CatalogNumber { get; set; }

        /// <summary>
        /// Gets or sets the release type for this track.
        /// </summary>
        public int ReleaseType { get; set; }

        /// <summary>
        /// Gets or sets the subtitle.
        /// </summary>
        public string Subtitle { get; set; }

        /// <summary>
        /// Gets or sets the remix artist for this track.
        /// </summary>
        public string Remix { get; set; }

        /// <summary>
        /// Gets or sets the track's disc number in a album/release.
        /// </summary>
        public int DiscNumber { get; set; }

        /// <summary>
        /// Gets or sets the track's external IDs.
        /// </summary>
        public Dictionary<PluginExternalIds, string> ExternalIds { get; set; }
    }
}
