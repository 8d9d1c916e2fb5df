/*
 * Keeps a ten-band parametric equalizer and a preamp volume effect on a BASS mixer channel in step
 * with the global equalizer settings. Initialize must run before the other methods, because it
 * allocates the handle array and fills each band's centre frequency and bandwidth from the
 * constants. Update is the usual entry point: when the equalizer is on, LoadSettings copies the
 * active preset's gains, and Apply creates any missing effects, sets their parameters and then
 * sets the preamp; when it is off, Clear removes them. Effect handles stay in fields between
 * calls, and a handle of 0 means the effect is created on the next Apply.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using EqBands = Helium.App.Models.EqBands;

namespace Helium.App.Classes.BassHelpers;

public class BassEqualizerHandler : IBassEqualizerHandler
{
    private readonly double[] _eqGains = new double[10];
    private EqBands _eqBands;
    private int[] _eqHandles;
    private int _preampHandle;

    private static IImLog Log => ServiceLocator.Instance.Log;

    public void Initialize()
    {
        _eqHandles = new int[10];
        for (var i = 0; i < 10; i++)
        {
            _eqHandles[i] = 0;
            _eqGains[i] = 0;
        }

        _eqBands.Bands = 10;
        _eqBands.BandPara = new BandData[10];

        for (var b = 0; b < 10; b++)
        {
            _eqBands.BandPara[b].CenterFreq = BassConstants.EqFreq[b];
            _eqBands.BandPara[b].BandWidth = BassConstants.EqBandWidth[b];
        }
    }

    public void LoadSettings()
    {
        var eq = HeliumGlobal.Instance.ActiveEq;
        // EqData[0] holds the preamp (see GetPreamp), so band gains start at index 1 and shift
        // down one slot: EqData[3] becomes _eqGains[2].
        for (var i = 1; i < eq.EqData.Length; i++) _eqGains[i - 1] = eq.EqData[i];
    }

    public double GetPreamp()
    {
        // Maps the stored preamp value linearly: a value of 15 gives 5.0 and a value of 3 gives
        // 1.0.
        return HeliumGlobal.Instance.ActiveEq.EqData[0] / 15.0 * 5.0;
    }

    public void Apply(int mixerHandle)
    {
        if (mixerHandle == 0)
            return;

        for (var i = 0; i < _eqBands.Bands; i++)
        {
            if (_eqHandles[i] == 0)
            {
                // Priority 0 puts the bands below the preamp's priority 1.
                _eqHandles[i] = Bass.BASS_ChannelSetFX(mixerHandle, BASSFXType.BASS_FX_DX8_PARAMEQ, 0);

                var error = Bass.BASS_ErrorGetCode();
                if (error != 0)
                {
                    Log.Info($"Unable to create EQ: {error}");
                }
            }

            // A failed creation leaves the handle at 0, so the band is skipped here and creation
            // is tried again on the next Apply.
            if (_eqHandles[i] == 0)
                continue;

            var p = new BASS_DX8_PARAMEQ
            {
                fGain = (float)_eqGains[i],
                fBandwidth = (float)_eqBands.BandPara[i].BandWidth,
                fCenter = (float)_eqBands.BandPara[i].CenterFreq
            };

            if (!Bass.BASS_FXSetParameters(_eqHandles[i], p))
                Log.Warning($"BASS_FXSetParameters failed: {Bass.BASS_ErrorGetCode()}");
        }

        ApplyPreamp(mixerHandle);
    }


    public void Clear(int mixerHandle)
    {
        for (var i = 0; i < _eqBands.Bands; i++)
        {
            if (_eqHandles[i] == 0)
                continue;

            // The handle is reset only when removal succeeds; the error-code read that follows
            // clears the pending BASS error either way.
            if (Bass.BASS_ChannelRemoveFX(mixerHandle, _eqHandles[i]))
                _eqHandles[i] = 0;
            Bass.BASS_ErrorGetCode();
        }

        ClearPreamp(mixerHandle);
    }

    public void Update(int mixerHandle)
    {
        if (HeliumGlobal.Instance.EqActive)
        {
            LoadSettings();
            Apply(mixerHandle);
        }
        else
        {
            Clear(mixerHandle);
        }
    }

    private void ApplyPreamp(int mixerHandle)
    {
        // Multiplies the preamp by 5 again: a stored 3 gives 1.0, then 5 dB, then fVolume =
        // 10^(5/20) ≈ 1.78.
        var preampDb = GetPreamp() * 5.0;

        // With this setting on, no preamp effect is created or updated, and an existing one keeps
        // its last volume.
        if (HeliumGlobal.Instance.UseRgWhenEqIsActive)
            return;

        if (_preampHandle == 0)
        {
            _preampHandle = Bass.BASS_ChannelSetFX(mixerHandle, BASSFXType.BASS_FX_BFX_VOLUME, 1);
            Bass.BASS_ErrorGetCode();
        }

        if (_preampHandle != 0)
        {
            var preamp = new BASS_BFX_VOLUME
            {
                lChannel = BASSFXChan.BASS_BFX_CHANNONE,
                fVolume = (float)Math.Pow(10.0, preampDb / 20.0)
            };

            Bass.BASS_FXSetParameters(_preampHandle, preamp);
            Bass.BASS_ErrorGetCode();
        }
    }

    private void ClearPreamp(int mixerHandle)
    {
        if (_preampHandle == 0)
            return;

        Bass.BASS_ChannelRemoveFX(mixerHandle, _preampHandle);
        Bass.BASS_ErrorGetCode();
        // The cached handle is cleared whatever the removal returned, so a later Apply creates a
        // new effect.
        _preampHandle = 0;
    }
}
