/*
 * Sends every scrobble call on to a list of handlers, so several services can be driven as one
 * IScrobbleHandler. Handlers are called one after another in constructor order, and one that
 * throws stops the rest from running.
 */
using Helium.App.Models.Types;

namespace Helium.App.Classes
{
    public class BassCompositeScrobbleHandler : IScrobbleHandler
    {
        private IScrobbleHandler[] _handlers;

        public BassCompositeScrobbleHandler(params IScrobbleHandler[] handlers)
        {
            // The array is stored as given; with no arguments it is empty and every call does
            // nothing.
            _handlers = handlers;
        }

        public void PrepareTrack(HeliumTrack track)
        {
            foreach (IScrobbleHandler handler in _handlers)
            {
                handler.PrepareTrack(track);
            }
        }

        public void UpdateNowPlaying()
        {
            foreach (IScrobbleHandler handler in _handlers)
            {
                handler.UpdateNowPlaying();
            }
        }

        public void Scrobble()
        {
            foreach (IScrobbleHandler handler in _handlers)
            {
                handler.Scrobble();
            }
        }

        public void Reset()
        {
            foreach (IScrobbleHandler handler in _handlers)
            {
                handler.Reset();
            }
        }
    }
}
