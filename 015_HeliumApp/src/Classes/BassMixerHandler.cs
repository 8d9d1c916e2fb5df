/*
 * Owns one BASS mixer stream into which source streams are plugged, and drives its playback.
 * Initialize creates the mixer handle, which every other call then uses. Release frees it and
 * zeroes the handle, so a later Initialize builds a new mixer. Sources join through PlugChannel or
 * AddChannel. Each gets an end sync that fires in the mixing thread when it runs out.
 * RemoveEndSync and UnplugChannel detach the sync and the source again.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace Helium.App.Classes;

public class BassMixerHandler : IBassMixerHandler
{
    private static IImLog Log => ServiceLocator.Instance.Log;
    
    private int _mixerHandle;
    private bool _hasBeenInitialized;
    
    public int MixerHandle => _mixerHandle;
    public bool HasBeenInitialized => _hasBeenInitialized;
    
    public void Initialize()
    {
        // The flag is set even when a mixer already exists, so it only records that Initialize has
        // run at least once.
        _hasBeenInitialized = true;

        if (_mixerHandle == 0)
        {
            // The setting is multiplied by 1000, so a value of 2 becomes 2000. It is set before
            // the mixer is created because the BASS_MIXER_POSEX flag below relies on it.
            int mixerBufferSeconds = HeliumGlobal.Instance.MixerBuffer * 1000;
            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_MIXER_POSEX, mixerBufferSeconds);

            // The mixer outputs float stereo at 44100 Hz. BASS_MIXER_END lets it end once it has
            // no more source data.
            _mixerHandle = BassMix.BASS_Mixer_StreamCreate(44100, 2,
                BASSFlag.BASS_SAMPLE_FLOAT | BASSFlag.BASS_MIXER_END | BASSFlag.BASS_MIXER_POSEX);

            var mixCreErr = Bass.BASS_ErrorGetCode();
            // The error code is logged unconditionally, so on success it shows BASS_OK together
            // with a nonzero handle.
            Log.Debug($"CreateMixer: {mixCreErr}, handle: {_mixerHandle}");
        }
    }
    
    public int PlugChannel(BassStream stream, SYNCPROC endSyncCallback)
    {
        Log.Debug("PlugChannelIntoMixer");
        
        // BASS_STREAM_AUTOFREE makes BASS free the source when it ends. A failed add is only
        // logged, and the end sync is still requested.
        if (!BassMix.BASS_Mixer_StreamAddChannel(_mixerHandle, stream.Stream, BASSFlag.BASS_STREAM_AUTOFREE))
        {
            var err = Bass.BASS_ErrorGetCode();
            Log.Warning($"BASS_Mixer_StreamAddChannel failed: {err}");
        }

        int mixerMixtimeEndsync = BassMix.BASS_Mixer_ChannelSetSync(stream.Stream,
            BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_END,
            0,
            endSyncCallback,
            IntPtr.Zero);
        
        var mixerErr = Bass.BASS_ErrorGetCode();
        Log.Debug($"MixerSetEndSync(PlugChannel): {mixerErr}, endsync: {mixerMixtimeEndsync}");

        // The returned sync handle is 0 if the sync could not be set. Callers pass it back to
        // RemoveEndSync, which ignores 0.
        return mixerMixtimeEndsync;
    }
    
    public void UnplugChannel(BassStream stream)
    {
        if (stream.Stream != 0)
        {
            var result = BassMix.BASS_Mixer_ChannelRemove(stream.Stream);
            Log.Debug($"BASS_Mixer_ChannelRemove: {result}");
        }
    }
    
    public void Play(bool restart = false)
    {
        if (_mixerHandle != 0)
        {
            var mixerResult = Bass.BASS_ChannelPlay(_mixerHandle, restart);
            Log.Debug($"BASS_ChannelPlay(mixer): {mixerResult}");
        }
    }
    
    public void Pause()
    {
        if (_mixerHandle != 0)
        {
            var pauseResult = Bass.BASS_ChannelPause(_mixerHandle);
            Log.Debug($"BASS_ChannelPause(mixer): {pauseResult}");
        }
    }
    
    public void Stop()
    {
        if (_mixerHandle != 0)
        {
            // The three steps run on the UI thread in this order. Clearing the buffer attribute
            // comes first, then stopping, then rewinding, so a later Play starts from position 0.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                Bass.BASS_ChannelSetAttribute(_mixerHandle, BASSAttribute.BASS_ATTRIB_BUFFER, 0);
                Bass.BASS_ChannelStop(_mixerHandle);
                Bass.BASS_ChannelSetPosition(_mixerHandle, 0L);
                Log.Debug("Mixer stopped");
            });
        }
    }
    
    public void Release()
    {
        if (_mixerHandle > 0)
        {
            bool freed = Bass.BASS_StreamFree(_mixerHandle);
            Log.Debug($"FreeMixer: {freed}");
            // Zeroing the handle makes Play, Pause, Stop and ResetPosition no-ops, and lets
            // Initialize create a fresh mixer.
            _mixerHandle = 0;
        }
    }
    
    public void RemoveEndSync(BassStream stream, int syncHandle)
    {
        if (syncHandle != 0 && stream.Stream != 0)
        {
            var removeMixerResult = BassMix.BASS_Mixer_ChannelRemoveSync(stream.Stream, syncHandle);
            Log.Debug($"BASS_Mixer_ChannelRemoveSync: {removeMixerResult}");
        }
    }
    
    public int SetEndSync(BassStream stream, SYNCPROC endSyncCallback)
    {
        var mixerMixtimeEndsync = BassMix.BASS_Mixer_ChannelSetSync(
            stream.Stream,
            BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_END, 
            0, 
            endSyncCallback, 
            IntPtr.Zero);

        var mixerErr = Bass.BASS_ErrorGetCode();
        Log.Debug($"SetEndSync: {mixerErr}, handle: {mixerMixtimeEndsync}");
        return mixerMixtimeEndsync;
    }
    
    public bool AddChannel(BassStream stream)
    {
        // BASS_MIXER_NORAMPIN starts the source at full level without a ramp-in. Unlike
        // PlugChannel, this sets no end sync, so callers pair it with SetEndSync when they need
        // one.
        var result = BassMix.BASS_Mixer_StreamAddChannel(_mixerHandle, stream.Stream, 
            BASSFlag.BASS_MIXER_NORAMPIN | BASSFlag.BASS_STREAM_AUTOFREE);
            
        if (!result)
        {
            var err = Bass.BASS_ErrorGetCode();
            Log.Warning($"BASS_Mixer_StreamAddChannel failed: {err}");
        }
        
        return result;
    }
    
    public void ResetPosition()
    {
        if (_mixerHandle != 0)
        {
            Bass.BASS_ChannelSetPosition(_mixerHandle, 0L);
        }
    }
}
