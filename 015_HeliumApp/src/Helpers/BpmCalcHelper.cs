using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.UserControls.Player;
using Helium.Audio.Analysis;

namespace Helium.App.Helpers;

/// <summary>
/// Orchestrator for the audio-analysis flow. Triggered when a track loads,
/// owns cancellation, persists results through the audio-analysis business
/// layer, and raises <see cref="BpmUpdatedEvent"/> / <see cref="TemperatureUpdatedEvent"/>
/// / <see cref="InitialKeyUpdatedEvent"/> messages for the current track.
/// </summary>
public static class BpmCalcHelper
{
    public static bool IsCalculatingBpm { get; private set; }
    private static CancellationTokenSource _tokenSource = new();
    private static CancellationToken _token;

    public static async void InitBpmAndTemperatureCalc(
        string filename,
        MainPlayerUserControl mainPlayer,
        bool skipBpm = false,
        bool skipTemperature = false,
        bool skipKey = true)
    {
        // The previous run is only signalled here, not awaited. Its finally can still set
        // IsCalculatingBpm to false while this newer run is in progress.
        if (IsCalculatingBpm)
        {
            await _tokenSource.CancelAsync();
        }

        IsCalculatingBpm = true;
        // The old source is replaced without being disposed. _token is a shared static, and the
        // previous background task reads the field, so it may observe the new token instead of its
        // own.
        _tokenSource = new CancellationTokenSource();
        _token = _tokenSource.Token;

        try
        {
            await Task.Run(async () =>
            {
                try
                {
                    var track = ServiceLocator.Instance.TrackViewBusiness.FromCacheByFilename(filename);

                    // Cached BPM hint for the analysis. Zero when there's no
                    // cached value.
                    var bpmHint = track is { Bpm: > 0 } ? track.Bpm : 0f;

                    var result = AudioAnalysisService.Analyze(filename, _token, bpmHint, !skipTemperature, !skipKey);
                    // A cancelled analysis returns without saving or publishing anything, so a
                    // stale track never overwrites the newer one's state.
                    if (result == null || _token.IsCancellationRequested)
                    {
                        return;
                    }

                    // The track is looked up again after analysis in case it was not cached when
                    // the run started.
                    var persisted = track ?? ServiceLocator.Instance.TrackViewBusiness.FromCacheByFilename(filename);
                    if (persisted == null)
                    {
                        return;
                    }

                    await ServiceLocator.Instance.AudioAnalysisBusiness.SaveResultAsync(
                        persisted, result, skipBpm, skipTemperature, skipKey);

                    // Update the live player's track reference so visualisers see the new values
                    var player = ServiceLocator.Instance.BassPlayer;
                    // These values go onto whatever track is current now, which may not be the
                    // analysed file if playback moved on without cancelling this run.
                    if (player.CurrentTrack != null)
                    {
                        if (!skipBpm)
                        {
                            player.CurrentTrack.Bpm = result.Bpm;
                        }
                        if (!skipTemperature)
                        {
                            player.CurrentTrack.Temperature = result.Temperature;
                        }
                        if (!skipKey && !string.IsNullOrEmpty(result.Key))
                        {
                            player.CurrentTrack.InitialKey = result.Key;
                        }

                        // This UI call runs on the thread-pool thread from Task.Run, so it depends
                        // on UpdatePitchAndInfoTexts handling its own dispatching.
                        mainPlayer.UpdatePitchAndInfoTexts();
                        await ServiceLocator.Instance.EventAggregator.PublishAsync(
                            new BpmUpdatedEvent { DetailId = player.CurrentTrackId });
                        // BpmUpdatedEvent is published even when skipBpm is set, while the
                        // temperature and key events respect their own skip flags.
                        if (!skipTemperature)
                        {
                            await ServiceLocator.Instance.EventAggregator.PublishAsync(
                                new TemperatureUpdatedEvent { DetailId = player.CurrentTrackId });
                        }
                        if (!skipKey && !string.IsNullOrEmpty(result.Key))
                        {
                            await ServiceLocator.Instance.EventAggregator.PublishAsync(
                                new InitialKeyUpdatedEvent { DetailId = player.CurrentTrackId });
                        }
                    }
                }
                finally
                {
                    IsCalculatingBpm = false;
                }
            }, _token);
        }
        catch (OperationCanceledException)
        {
            // Only cancellation is caught here. Any other exception escapes this async void method
            // and is rethrown on the caller's synchronization context.
            ServiceLocator.Instance.Log.Warning(
                $"[AudioAnalysis] BPM/Temperature calculation cancelled for \"{filename}\"");
        }
    }
}
