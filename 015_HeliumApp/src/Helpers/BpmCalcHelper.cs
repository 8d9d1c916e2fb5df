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
        // The previous run is only signalled here, not awaited. Its finally only clears
        // IsCalculatingBpm when no newer run has replaced its token source.
        if (IsCalculatingBpm)
        {
            await _tokenSource.CancelAsync();
        }

        IsCalculatingBpm = true;
        // The old source is replaced without being disposed. Each run captures its own source and
        // token locally, so a previous background task keeps observing its own token.
        _tokenSource = new CancellationTokenSource();
        _token = _tokenSource.Token;
        var tokenSource = _tokenSource;
        var token = _token;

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

                    var result = AudioAnalysisService.Analyze(filename, token, bpmHint, !skipTemperature, !skipKey);
                    // A cancelled analysis returns without saving or publishing anything, so a
                    // stale track never overwrites the newer one's state.
                    if (result == null || token.IsCancellationRequested)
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
                    // The values go onto the current track only while it is still the analysed one.
                    if (player.CurrentTrack != null && player.CurrentTrackId == persisted.DetailId)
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
                    if (ReferenceEquals(_tokenSource, tokenSource))
                    {
                        IsCalculatingBpm = false;
                    }
                }
            }, token);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is logged here; other exceptions are logged by the handler below.
            ServiceLocator.Instance.Log.Warning(
                $"[AudioAnalysis] BPM/Temperature calculation cancelled for \"{filename}\"");
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning(
                $"[AudioAnalysis] BPM/Temperature calculation failed for \"{filename}\": {ex.Message}");
        }
    }
}
