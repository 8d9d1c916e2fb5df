/*
 * Counts playback ticks for the current track and triggers two one-time submissions: a scrobble
 * and a play-history entry. Each Tick adds one to a counter that Reset sets back to zero, together
 * with the handlers' own state. Reset is therefore needed between tracks.
 * PrepareAndUpdateNowPlaying hands the new track to the scrobble handler and announces it as now
 * playing.
 */
using Helium.App.Models;
using Helium.App.Models.Types;

namespace Helium.App.Classes;

public class BassPlayTickerHandler : IBassPlayTickerHandler
{
    private readonly IScrobbleHandler _lastFmHandler;
    private readonly IBassHistoryHandler _historyHandler;
    
    private int _playerTicker;
    private bool _submittedToLastFm;
    
    public BassPlayTickerHandler(IScrobbleHandler lastFmHandler, IBassHistoryHandler historyHandler)
    {
        _lastFmHandler = lastFmHandler;
        _historyHandler = historyHandler;
    }
    
    public void Tick(HeliumTrack track)
    {
        if (track == null)
        {
            return;
        }
        
        _playerTicker++;

        // The scrobble threshold is half the song length, capped at 180. A 600-long track
        // scrobbles on tick 181, and a 200-long track on tick 101.
        int songLengthLfm = track.Songlength / 2;
        if (songLengthLfm > 180)
        {
            songLengthLfm = 180;
        }

        if (_playerTicker > songLengthLfm && !_submittedToLastFm)
        {
            _lastFmHandler.Scrobble();
            _submittedToLastFm = true;
        }
        
        var uiTick = HeliumGlobal.Instance.PlayCounterUpdateInterval;
        // Songs shorter than the configured interval use half their length instead. For example,
        // with an interval of 30, a 20-long song is recorded after tick 10.
        if (track.Songlength < uiTick)
        {
            uiTick = track.Songlength / 2;
        }
        
        // Whether history was already submitted is tracked by the history handler itself, so this
        // check prevents repeated entries only until its Reset.
        if (_playerTicker > uiTick && !_historyHandler.SubmittedToHistory)
        {
            _historyHandler.Submit(track.DetailId);
        }
    }
    
    public void Reset()
    {
        _playerTicker = 0;
        _submittedToLastFm = false;
        _lastFmHandler.Reset();
        _historyHandler.Reset();
    }
    
    public void PrepareAndUpdateNowPlaying(HeliumTrack track)
    {
        if (track == null)
        {
            return;
        }
        
        _lastFmHandler.PrepareTrack(track);
        _lastFmHandler.UpdateNowPlaying();
    }
}
