/*
 * Detects the musical key of each file on a worker thread and stores it in the row's InitialKey
 * property in Camelot-wheel form. File-level progress is posted to the UI thread, and per-file
 * progress goes through reportProgress.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Types;
using System.Threading;
using System.Threading.Tasks;

namespace Helium.App.Features.TagEditor;

public static class CalcMusicKeyService
{
    public static async Task GetMusicKeyExecute(List<TagItem> items, 
                                                Action<int,int> progressAction, 
                                                Action<int> reportProgress, 
                                                CancellationToken token)
    {
        int currentFile = 1;
        var currFile = string.Empty;
        try
        {
            await Task.Run(() =>
                           {
                               foreach (var track in items)
                               {
                                   // Copied on each pass because the UI-thread callback runs
                                   // later; capturing currentFile directly could report a number
                                   // that has already been incremented.
                                   var currentFileInLoop = currentFile;
                                   GeneralAppHelpers.InvokeOnUiThread(() => progressAction?.Invoke(currentFileInLoop, items.Count));
                                   currFile = track.Filename;
                                   token.ThrowIfCancellationRequested();
                                   var chord = MusicKeyHandler.FromFilename(track.Filename, new Progress<int>(reportProgress), token);
                                   track.SetPropValue("InitialKey", MusicKeyHandler.KeyChordToCamelotWheel(chord));
                                   currentFile++;
                               }
                           }, token);
        }
        catch (OperationCanceledException)
        {
            // do nothing
        }
        catch (Exception ex)
        {
            // Cancellation ends the run quietly. Any other error stops the loop at the current
            // file, which is named in the log, and the remaining files are left unchanged.
            ServiceLocator.Instance.Log.Warning("Unable to read musickey for " + currFile + ". Message: " + ex.Message);
        }
    }
}
