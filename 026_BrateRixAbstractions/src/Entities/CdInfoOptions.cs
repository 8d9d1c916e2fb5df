/*
 * Carries the album artist and name, track count, external identifiers and a cancellation token as
 * the single argument to GetCdInfo.
 */
using System.Collections.Generic;
using System.Threading;

namespace BrateRix.Abstractions.Entities
{
    public class CdInfoOptions
    {
        public string AlbumArtist { get; set; }
        public string AlbumName { get; set; }
        public int TotalTracks { get; set; }
        public IEnumerable<ExternalId> ExternalIds { get; set; }
        public CancellationToken CancellationToken{ get; set; }
    }
}
