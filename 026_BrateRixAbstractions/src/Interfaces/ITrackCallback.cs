/*
 * Receives each PluginTrackSearchResult a search produces, one result per call.
 */
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface ITrackCallback
    {
        void TrackUpdateCallback(PluginTrackSearchResult data);
    }
}
