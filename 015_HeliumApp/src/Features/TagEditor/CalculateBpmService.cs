/*
 * Detects the tempo of each file with BASS_FX on a worker thread and writes it into the row's Bpm
 * property, rounded to two decimals. The file counter, current stream handle, callback and token
 * live in static fields, so calls running at the same time would share that state.
 * ExecuteCalculateBpm sets the state and walks the items, then calls
 * tagEditor.CancelBpmCalculation once the worker loop ends, whether it finished, was cancelled or
 * failed.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Types;
using System.Threading;
using System.Threading.Tasks;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass.Misc;

namespace Helium.App.Features.TagEditor;

public static class CalculateBpmService
{
    private static int CurrentFile { get; set; } = 1;
    
    private static int _bpmStream;
    
    /// <summary>
    /// Kept in a field so the delegate handed to native code stays referenced while detection runs.
    /// </summary>
    private static BPMPROGRESSPROC? _bpmProc;
    
    private static CancellationToken _token;

    public static async Task ExecuteCalculateBpm(List<TagItem> items,
                                                 Action<int,int> progressAction, 
                                                 ITagEditor tagEditor, 
                                                 CancellationToken token)
    {
        // Shared with CalculateBpmForFile, which checks it after each detection.
        _token = token;
        CurrentFile = 1;
        await Task
            .Run(() =>
                 {
                     try
                     {
                         foreach (var track in items)
                         {
                             GeneralAppHelpers.InvokeOnUiThread(() => progressAction?.Invoke(CurrentFile,items.Count));
                             token.ThrowIfCancellationRequested();
                             var bpm = CalculateBpmForFile(track.Filename);
                             track.SetPropValue("Bpm", bpm);
                             CurrentFile++;
                         }
                     }
                     catch (Exception)
                     {
                     }
                     // Reached after the loop completes or after any exception, cancellation
                     // included, has been swallowed. If the token is already cancelled before the
                     // worker starts, the body never runs and the await throws instead.
                     tagEditor.CancelBpmCalculation();
                 }, token);
    }
    
    private static void MyBpmProc(int channel, float percent, nint user)
    {
        // Cancellation is checked once detection returns, so nothing is thrown back into native code.
    }
    
    /* get the file BPM */
    private static float CalculateBpmForFile(string filename)
    {
        // Returns 0 when detection fails or is cancelled. Otherwise detection covers the whole
        // file, from 0 to its length in seconds, within the configured BPM range, and the result
        // passes through CorrectBpm.
        var bpm = 0f;
        _bpmStream = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_STREAM_DECODE);
        var byteLen = Bass.BASS_ChannelGetLength(_bpmStream, BASSMode.BASS_POS_BYTES);
        var seconds = Bass.BASS_ChannelBytes2Seconds(_bpmStream, byteLen);

        _bpmProc = (chan, percent, user) => MyBpmProc(chan, percent, user); // assign the BPM callback function

        // detect the BPM
        try
        {
            // Cancellation is checked after detection returns; the catch below then releases the
            // stream.
            var detected = BassFx.BASS_FX_BPM_DecodeGet(_bpmStream, 0, seconds, HeliumGlobal.GetBpmRange(), BASSFXBpm.BASS_FX_BPM_BKGRND | BASSFXBpm.BASS_FX_BPM_MULT2 | BASSFXBpm.BASS_FX_FREESOURCE, _bpmProc, nint.Zero); // decode and detect
            _token.ThrowIfCancellationRequested();
            bpm = HeliumGlobal.Instance.CorrectBpm(detected);
            BassFx.BASS_FX_BPM_Free(_bpmStream); // free resources
            Bass.BASS_StreamFree(_bpmStream);
            _bpmStream = 0;
        }
        catch (Exception)
        {
            // Unable to calculate bpm
            BassFx.BASS_FX_BPM_CallbackReset(_bpmStream); // reset BPM detection
            Bass.BASS_StreamFree(_bpmStream);
        }
        // Rounded to two decimals through decimal, so 127.996 becomes 128.00.
        return (float)Decimal.Round((decimal)bpm, 2);
    }
}
