/*
 * Keeps two playback streams, A and B, and flips between them so the next track can be loaded
 * while the current one plays. The iterator is 0 or 1 and selects which stream is active.
 * SwitchStreams toggles it, so after a switch the preloaded stream becomes active.
 * TryPreloadNextTrack loads the next track into the inactive stream. A lock together with the
 * in-progress flag lets only one preload run at a time, while the slow load itself happens outside
 * the lock.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using ZalreLia;

namespace Helium.App.Classes;

/// <summary>
/// Outcome of a preload attempt. Skipped is set for refusals and the same-subtrack case, and
/// NoNextTrack when the provider returned nothing. LoadedTrack is set only on success.
/// </summary>
public class PreloadResult
{
    public bool Success { get; init; }
    public bool Skipped { get; init; }
    public string SkipReason { get; init; }
    public HeliumTrack LoadedTrack { get; init; }
    public bool NoNextTrack { get; init; }
}

public class BassStreamManager : IBassStreamManager
{
    private static IImLog Log => ServiceLocator.Instance.Log;
    
    private readonly BassStream _streamA = new();
    private readonly BassStream _streamB = new();
    
    private int _streamIterator;
    private readonly Lock _preloadLock = new();
    /// <summary>
    /// The flag is volatile so PreloadInProgress reads the current value without taking the lock.
    /// It is changed only while the lock is held.
    /// </summary>
    private volatile bool _preloadInProgress;
    
    public BassStream ActiveStream => _streamIterator != 0 ? _streamB : _streamA;
    public BassStream InactiveStream => _streamIterator != 0 ? _streamA : _streamB;
    public bool PreloadInProgress => _preloadInProgress;
    
    public PreloadResult TryPreloadNextTrack(
        Func<HeliumTrack> getNextTrack, 
        bool currentTrackIsSubtrack, 
        int currentTrackParentId, 
        float preamp)
    {
        using (_preloadLock.EnterScope())
        {
            // The check and the flag set happen together under the lock, so two concurrent callers
            // cannot both start a load into the same stream.
            if (InactiveStream.IsLoaded || _preloadInProgress)
            {
                Log.Debug("PreloadNextTrack skipped - already loaded or in progress");
                return new PreloadResult { Skipped = true, SkipReason = "Already loaded or in progress" };
            }

            _preloadInProgress = true;
        }

        try
        {
            var nextSong = getNextTrack?.Invoke();

            if (nextSong == null)
            {
                Log.Info("Could not preload - no next track");
                using (_preloadLock.EnterScope())
                {
                    InactiveStream.IsLoaded = false;
                }
                return new PreloadResult { Success = false, NoNextTrack = true };
            }
            
            // The next entry is a subtrack of the same parent file as the current one, so no
            // second stream is loaded. IsLoaded is left unchanged in this case.
            if (currentTrackIsSubtrack && nextSong.ParentDetailId == currentTrackParentId)
            {
                Log.Debug("Same subtrack file, skip preload");
                return new PreloadResult { Skipped = true, SkipReason = "Same subtrack file" };
            }

            // The load runs outside the lock so other callers are not blocked. They see the
            // in-progress flag and skip instead.
            bool loadResult = InactiveStream.Load(nextSong, preamp);
            
            using (_preloadLock.EnterScope())
            {
                if (!loadResult)
                {
                    Log.Warning("Failed to preload: " + nextSong.FullFilename);
                    InactiveStream.IsLoaded = false;
                    return new PreloadResult { Success = false };
                }

                InactiveStream.IsLoaded = true;
            }
            
            Log.Debug("Preload successful: " + nextSong.FullFilename);
            return new PreloadResult { Success = true, LoadedTrack = nextSong };
        }
        catch (Exception ex)
        {
            Log.Warning("PreloadNextTrack exception: " + ex.Message + ", st:" + ex.StackTrace);
            using (_preloadLock.EnterScope())
            {
                InactiveStream.IsLoaded = false;
            }
            return new PreloadResult { Success = false };
        }
        finally
        {
            // The flag is cleared on every path, including early returns and exceptions, so a
            // failed preload does not block later ones.
            using (_preloadLock.EnterScope())
            {
                _preloadInProgress = false;
            }
        }
    }
    
    public void SwitchStreams()
    {
        // The iterator cycles 0 to 1 to 0, swapping the roles of A and B on each call.
        _streamIterator++;
        if (_streamIterator > 1)
        {
            _streamIterator = 0;
        }
        
        Log.Debug($"Streams switched. Active iterator: {_streamIterator}");
    }
    
    public void FreeInactiveStream()
    {
        InactiveStream?.Free();
    }
    
    public void FreeAllStreams()
    {
        ActiveStream?.Free();
        InactiveStream?.Free();
    }
    
    /// <summary>
    /// This clears only the flags and does not free the inactive stream's audio. Use
    /// FreeInactiveStream for that.
    /// </summary>
    public void ResetPreloadState()
    {
        using (_preloadLock.EnterScope())
        {
            InactiveStream.IsLoaded = false;
            _preloadInProgress = false;
        }
    }
}
