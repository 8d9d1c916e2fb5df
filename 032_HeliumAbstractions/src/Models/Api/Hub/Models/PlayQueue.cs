/*
 * Wraps the queue as an ordered list of RemoteTrack entries.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Models.Api.Hub.Models
{
    public class PlayQueue
    {
        public List<RemoteTrack> Tracks { get; set; }
    }
}
