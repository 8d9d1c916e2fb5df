/*
 * Measures a track's tempo by opening it as a BASS decode stream and running the BASS_FX BPM
 * detector over its full length, after loading format plugins from a folder that matches the
 * process bitness. Calculate does all native work while holding the shared BassNativeLock, in a
 * fixed order: register, initialise BASS, load plugins, create and analyse the stream, then free
 * the plugins and BASS in a finally block. Every failure reaches the caller as an Exception that
 * wraps the cause.
 */
using System.Diagnostics.CodeAnalysis;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;

namespace Helium.Api.Logic.Win.Bass;

[ExcludeFromCodeCoverage]
public class BassNetBpmCalculator : IBpmCalculator
{
    private readonly IFileSystem _fileSystem;
    private readonly IApiConfiguration _apiConfiguration;
    /// <summary>
    /// Picks the plugin folder by bitness: with BassBinariesRootPath "&lt;root&gt;", a 64-bit
    /// process gets "&lt;root&gt;\x64" and a 32-bit one gets "&lt;root&gt;\x86".
    /// </summary>
    public string DllPath => _fileSystem.PathCombine(_apiConfiguration.BassBinariesRootPath, Is64Bit ? "x64" : "x86");
    /// <summary>
    /// TryLoadPlugin overwrites each entry's Handle on every Calculate, and FreePlugins reads it
    /// back, so these instances are reused across calls and are only touched while the lock is
    /// held.
    /// </summary>
    private readonly List<BassPlugin> _bassPluins = [
         new("bass_aac.dll"),
        new("bass_fx.dll"),
        new("bass_alac.dll"),
        new("bassape.dll"),
        new("bass_mpc.dll"),
        new("bass_wma.dll"),
        new("bass_wv.dll"),
        new("bass_flac.dll")
        ];

    public BassNetBpmCalculator(IFileSystem fileSystem, IApiConfiguration apiConfiguration)
    {
        _fileSystem = fileSystem;
        _apiConfiguration = apiConfiguration;
    }

    /// <summary>
    /// IntPtr is 8 bytes only in a 64-bit process.
    /// </summary>
    private static bool Is64Bit => IntPtr.Size == 8;

    public double Calculate(string filename)
    {
        lock (BassNativeLock.Instance)
        {
            BassNet.Registration("registration@licensing.example", "BASS_REGISTRATION_KEY");

            bool result = InitBass();
            BASSError errorCode = Un4seen.Bass.Bass.BASS_ErrorGetCode();

            // Any init failure other than ALREADY skips this block and ends in the "Unable to
            // initialize bass" throw below; in the ALREADY case the finally still calls BASS_Free.
            if (result || errorCode == BASSError.BASS_ERROR_ALREADY) //Seems Bass has already been initialized
            {

                try
                {
                    LoadPlugins();

                    double bpm = 0;

                    const BASSFlag flags = BASSFlag.BASS_STREAM_DECODE;
                    // A decode-only stream produces samples on demand without a playback device; a
                    // handle of 0 means the file could not be opened or no loaded format handles
                    // it.
                    int stream = Un4seen.Bass.Bass.BASS_StreamCreateFile(filename, 0L, 0L, flags);
                    if (stream == 0)
                    {
                        throw new Exception($"Unable to create stream. Error: {Un4seen.Bass.Bass.BASS_ErrorGetCode()}");
                    }
                    var length = Un4seen.Bass.Bass.BASS_ChannelGetLength(stream, BASSMode.BASS_POS_BYTES);
                    // The analysis window runs from 0 to totallen seconds, so the whole track is
                    // measured.
                    var totallen = Un4seen.Bass.Bass.BASS_ChannelBytes2Seconds(stream, length); // the total time length

                    try
                    {
                        bpm = BassFx.BASS_FX_BPM_DecodeGet(stream, 0, totallen, 120, BASSFXBpm.BASS_FX_BPM_BKGRND | BASSFXBpm.BASS_FX_BPM_MULT2 | BASSFXBpm.BASS_FX_FREESOURCE, null, IntPtr.Zero);

                        // On success both the BPM data and the stream are released, and stream is
                        // reset to 0 before bpm is returned.
                        BassFx.BASS_FX_BPM_Free(stream);
                        Un4seen.Bass.Bass.BASS_StreamFree(stream);
                        stream = 0;

                    }
                    catch (Exception e)
                    {
                        // The failure path releases the stream and rethrows; the outer catch wraps
                        // the exception again, so callers see "Unable to calculate bpm." around
                        // "Could not calculate bpm.".
                        BassFx.BASS_FX_BPM_CallbackReset(stream);
                        Un4seen.Bass.Bass.BASS_StreamFree(stream);
                        throw new Exception("Could not calculate bpm.", e);
                    }

                    return bpm;

                }
                catch (Exception e)
                {
                    throw new Exception($"Unable to calculate bpm.", e);
                }
                finally
                {

                    // This runs after the return as well, so once initialisation succeeded or
                    // reported ALREADY, the plugins and BASS are released on every path.
                    FreePlugins();
                    Un4seen.Bass.Bass.BASS_Free();
                }
            }
            throw new Exception("Unable to initialize bass.");
        }
    }

    private bool InitBass()
    {
        try
        {
            // Device 0 is BASS's no-sound device, which is enough because only decode streams are
            // used; 44100 is the output rate in Hz.
            return Un4seen.Bass.Bass.BASS_Init(0, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
        }
        catch (Exception e)
        {
            // Only exceptions thrown by the call are wrapped here, with DllPath added; a false
            // return is handled by the caller through the error code.
            throw new Exception("Unable to initialize bass. DllPath: " + DllPath, e);
        }
    }

    private void LoadPlugins()
    {
        foreach (var plugin in _bassPluins)
        {
            TryLoadPlugin(plugin);
        }
    }

    private void TryLoadPlugin(BassPlugin plugin)
    {
        var path = Path.Combine(DllPath, plugin.FileName);

        // A zero handle is accepted only when BASS reports the plugin as already loaded, and in
        // that case Handle stays 0.
        plugin.Handle = Un4seen.Bass.Bass.BASS_PluginLoad(path);

        if (plugin.Handle == 0)
        {
            if (Un4seen.Bass.Bass.BASS_ErrorGetCode() != BASSError.BASS_ERROR_ALREADY)
            {
                throw new Exception($"Unable to load plugin: {plugin.FileName}.");
            }
        }
    }

    private void FreePlugins()
    {
        foreach (var plugin in _bassPluins)
        {
            // Frees every listed handle, including any left at 0 by an ALREADY result.
            Un4seen.Bass.Bass.BASS_PluginFree(plugin.Handle);
        }
    }
}
