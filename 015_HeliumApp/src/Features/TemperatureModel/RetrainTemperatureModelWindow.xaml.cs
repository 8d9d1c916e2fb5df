/*
 * Retrains the temperature model from the user's selected tracks as soon as the window loads. The
 * selection is merged into the shared training corpus, and audio features are extracted on a
 * background task only for the paths whose Upsert returned false. Every corpus entry that has
 * features then becomes a numeric row for a linear fit. The fit is blended with the factory model
 * and saved as the user model. The cancel button signals the token source created for the run and
 * closes the window, while progress and status text are updated through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.Audio.Analysis;

namespace Helium.App.Features.TemperatureModel;

public partial class RetrainTemperatureModelWindow : ImBaseWindow
{
    private readonly IReadOnlyList<INeonTrack> _selection;
    private readonly TemperatureTrainingCorpus _corpus;
    private CancellationTokenSource? _cts;
    private AudioAnalysisModel? _fittedModel;

    /// <summary>
    /// Enforced twice: once on corpus entries that have features, and again on the rows that
    /// survive conversion to complete feature vectors.
    /// </summary>
    private const int MinCorpusRows = 10;
    /// <summary>
    /// Worked example: a trained weight of 2.0 and a factory weight of 1.0 blend to 0.7 × 2.0 + 0.3
    /// × 1.0 = 1.7.
    /// </summary>
    private const float BlendAlpha = 0.7f; // 70% self-trained, 30% baked corpus

    public RetrainTemperatureModelWindow(IReadOnlyList<INeonTrack> selection)
    {
        _selection = selection;
        _corpus = TemperatureTrainingCorpus.Instance;
        InitializeComponent();
        // Runs before RunRetrainAsync has upserted anything, so the counts compare the selection
        // against the corpus as it was before the merge.
        UpdateTrackCountText();
        Loaded += OnLoaded;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Start retraining as soon as the window opens.
        await RunRetrainAsync();
    }

    private void UpdateTrackCountText()
    {
        // Matches selection tracks to corpus entries by full path, ignoring case, and scans the
        // whole corpus for each track.
        int trainableInSelection = _selection.Count(t =>
            !string.IsNullOrEmpty(t.FullFilename) && _corpus.All.Any(e => string.Equals(e.FullPath, t.FullFilename, StringComparison.OrdinalIgnoreCase)));
        int newInSelection = _selection.Count - trainableInSelection;
        // Projects the corpus size after the merge. For example, a corpus of 50 plus 3 selected
        // tracks, one of them already present, gives 52.
        int corpusTotal = _corpus.Count + _selection.Count(t =>
            !string.IsNullOrEmpty(t.FullFilename) && !_corpus.All.Any(e => string.Equals(e.FullPath, t.FullFilename, StringComparison.OrdinalIgnoreCase)));

        // Uses the combined wording only when both counts are positive; otherwise it reports
        // either new tracks or updated ones.
        string selectionPart = newInSelection > 0 && trainableInSelection > 0
            ? $"Selection: {newInSelection} new + {trainableInSelection} updated from {_selection.Count} track(s)."
            : newInSelection > 0
                ? $"Selection: {newInSelection} new track(s) added to corpus."
                : $"Selection: {trainableInSelection} existing track(s) updated.";
        TrackCountText.Text = $"{selectionPart}\nRetraining on full corpus of {corpusTotal} track(s).";
    }

    /// <summary>
    /// Passing false with 0 hides the bar and resets it, which is how the finally block clears
    /// progress.
    /// </summary>
    private void SetRunningState(bool running, int progressMax)
    {
        ProgressBar.Visibility = running ? Visibility.Visible : Visibility.Collapsed;
        ProgressBar.Maximum = progressMax;
        ProgressBar.Value = 0;
    }

    private async Task RunRetrainAsync()
    {
        var needsExtraction = new List<string>();

        // Step 1: merge selection into corpus; identify which need feature extraction.
        foreach (var track in _selection)
        {
            if (string.IsNullOrEmpty(track.FullFilename))
            {
                continue;
            }
            // Tracks with a false result are queued for extraction; the others keep the features
            // already stored in the corpus.
            if (!_corpus.Upsert(track.FullFilename, track.Temperature))
            {
                // Label changed or new track — features recomputed.
                needsExtraction.Add(track.FullFilename);
            }
            // Label-unchanged tracks keep their cached features — no extraction needed.
        }

        SetRunningState(needsExtraction.Count > 0, needsExtraction.Count);
        // Example: a corpus of 52 entries with 2 queued paths reports 50 reused.
        int reused = _corpus.Count - needsExtraction.Count;

        _cts = new CancellationTokenSource();
        var token = _cts.Token;
        int extracted = 0;

        try
        {
            // Step 2: extract features only for new / changed tracks.
            if (needsExtraction.Count > 0)
            {
                // The loop returns early on cancellation instead of throwing, so the token has to
                // be checked again after the await.
                await Task.Run(() =>
                {
                    foreach (var path in needsExtraction)
                    {
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }

                        var features = AudioFeatureExtractor.Extract(path, token);
                        // A null result still advances the progress counter, but no features are
                        // stored, so that entry is left out of the rows in step 3.
                        if (features is not null)
                        {
                            _corpus.StoreFeatures(path, features.Value);
                        }

                        // The incremented value is captured in a local so each queued UI callback
                        // shows the count for its own iteration rather than a later one.
                        int snapshot = Interlocked.Increment(ref extracted);
                        // The callback is fire-and-forget; UI controls may only be touched on the
                        // dispatcher thread.
                        _ = Dispatcher.BeginInvoke(() =>
                        {
                            ProgressBar.Value = snapshot;
                            StatusText.Text = $"Extracting features… {snapshot} / {needsExtraction.Count}" +
                                              (reused > 0 ? $"  ({reused} reused from corpus)" : string.Empty);
                        });
                    }
                }, token);

                if (token.IsCancellationRequested)
                {
                    StatusText.Text = "Cancelled.";
                    return;
                }
            }
            else
            {
                StatusText.Text = $"All features up to date ({_corpus.Count} corpus entries).";
            }

            // Step 3: build feature rows from the full corpus.
            var featureRows = _corpus.All
                .Where(e => e.Features.HasValue)
                .Select(e => (Features: e.Features!.Value, Label: e.Label))
                .ToList();

            // The threshold applies to the whole corpus, not just the current selection.
            if (featureRows.Count < MinCorpusRows)
            {
                StatusText.Text = $"Corpus has only {featureRows.Count} track(s) with extracted features — " +
                                  $"need at least {MinCorpusRows}. Add more tracks with Temperature set and try again.";
                return;
            }

            StatusText.Text = $"Fitting model on {featureRows.Count} corpus track(s)…";

            // Column i of every row corresponds to KnownFeatureKeys[i]; BuildModelFromFit depends
            // on this order to pair fit.Weights[fi] with its key.
            var featureKeys = AudioAnalysisModelLoader.KnownFeatureKeys;
            var rows = new List<double[]>(featureRows.Count);
            var labels = new List<double>(featureRows.Count);
            foreach (var (features, label) in featureRows)
            {
                var row = new double[featureKeys.Count];
                bool rowValid = true;
                for (int i = 0; i < featureKeys.Count; i++)
                {
                    var v = AudioFeatureScorer.ResolveFeatureValue(features, featureKeys[i]);
                    // A row with any unresolved feature is dropped together with its label, which
                    // keeps rows and labels index-aligned.
                    if (v is null) { rowValid = false; break; }
                    row[i] = v.Value;
                }
                if (rowValid) { rows.Add(row); labels.Add(label); }
            }

            if (rows.Count < MinCorpusRows)
            {
                StatusText.Text = "Too few rows with complete feature sets to fit the model.";
                return;
            }

            LinearFit fit;
            try
            {
                // Any exception thrown here, including cancellation of the token, is reported as a
                // fitting failure rather than as "Cancelled."
                fit = await Task.Run(() => LinearRegressionTrainer.Fit(rows, labels, featureKeys.Count), token);
            }
            catch (Exception ex)
            {
                StatusText.Text = $"Fitting failed: {ex.Message}";
                return;
            }

            // Blend the trained feature ranges, weights and intercept with the
            // baked-in factory model (70% trained, 30% factory) so a small
            // dataset doesn't produce extreme per-feature weights for features
            // it happens to cover poorly.
            _fittedModel = BuildModelFromFit(
                fit,
                featureRows.Select(r => r.Features).ToList());
            // The model is saved before the status is updated, so the version shown matches the
            // model that was saved.
            AudioAnalysisModelLoader.SaveUserModel(_fittedModel);

            StatusText.Text =
                $"Done — corpus: {featureRows.Count} tracks,  " +
                $"R² = {fit.R2:F3},  RMSE = {fit.Rmse:F2}  " +
                $"(model v{_fittedModel.ModelVersion})   ✓ Saved.";
        }
        catch (OperationCanceledException)
        {
            StatusText.Text = "Cancelled.";
        }
        catch (Exception ex)
        {
            StatusText.Text = $"Error: {ex.Message}";
        }
        finally
        {
            // Runs on every exit path, including the early returns, so the token source is
            // released and the progress bar is hidden.
            _cts?.Dispose();
            _cts = null;
            SetRunningState(false, 0);
        }
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Cancel is a no-op when no run is in progress, because the token source is null at that
        // point.
        _cts?.Cancel();
        Close();
    }

    /// <summary>
    /// Builds a model from the fit, using the feature range from the training
    /// data (5th–95th percentile per feature) and blending ranges, weights and
    /// intercept with the factory model by <see cref="BlendAlpha"/>.
    /// </summary>
    private static AudioAnalysisModel BuildModelFromFit(
        LinearFit fit,
        IReadOnlyList<AudioFeatures> featureData)
    {
        var keys = AudioAnalysisModelLoader.KnownFeatureKeys;
        var factory = AudioAnalysisModelLoader.LoadFactory();
        var features = new Dictionary<string, AudioAnalysisFeatureCoeff>(StringComparer.OrdinalIgnoreCase);

        for (int fi = 0; fi < keys.Count; fi++)
        {
            var key = keys[fi];
            var values = new List<double>(featureData.Count);
            foreach (var f in featureData)
            {
                var v = AudioFeatureScorer.ResolveFeatureValue(f, key);
                if (v.HasValue) values.Add(v.Value);
            }
            // Sorting makes positional indexing act as a percentile lookup.
            values.Sort();

            float rangeMin, rangeMax;
            // With fewer than two observed values, no spread can be measured, so the range falls
            // back to 0 to 1.
            if (values.Count < 2)
            {
                rangeMin = 0f;
                rangeMax = 1f;
            }
            else
            {
                // Example: with 40 values, min is index floor(2) = 2 and max is index min(39,
                // ceil(38)) = 38.
                rangeMin = (float)values[(int)Math.Floor(values.Count * 0.05)];
                rangeMax = (float)values[Math.Min(values.Count - 1, (int)Math.Ceiling(values.Count * 0.95))];
                // Guarantees a positive range width when the percentiles coincide, for example
                // when a feature is constant.
                if (rangeMax <= rangeMin) rangeMax = rangeMin + 0.001f;
            }

            float trainedWeight = (float)fit.Weights[fi];

            // 70% trained, 30% factory reference so user retraining converges
            // toward the baseline rather than diverging to extremes on small
            // datasets.
            factory.Features.TryGetValue(key, out var corpusCoeff);
            // When the factory model lacks the key, the trained range is used on its own and the
            // weight blends toward zero, giving 0.7 × the trained weight.
            float corpusMin = corpusCoeff?.Min ?? rangeMin;
            float corpusMax = corpusCoeff?.Max ?? rangeMax;
            float corpusWeight = corpusCoeff?.Weight ?? 0f;

            features[key] = new AudioAnalysisFeatureCoeff(
                min: BlendAlpha * rangeMin + (1f - BlendAlpha) * corpusMin,
                max: BlendAlpha * rangeMax + (1f - BlendAlpha) * corpusMax,
                weight: BlendAlpha * trainedWeight + (1f - BlendAlpha) * corpusWeight);
        }

        float trainedIntercept = (float)fit.Intercept;
        float blendedIntercept = BlendAlpha * trainedIntercept + (1f - BlendAlpha) * factory.Intercept;

        // The version is set one above the currently loaded model, so each retrain increments it.
        return new AudioAnalysisModel(
            modelVersion: AudioAnalysisModelLoader.Current.ModelVersion + 1,
            trainedAt: DateTime.UtcNow,
            notes: $"User-trained from {fit.SampleCount} corpus tracks (α={BlendAlpha:F1} blend). " +
                   $"R²={fit.R2:F4} RMSE={fit.Rmse:F3}.",
            features: features,
            intercept: blendedIntercept,
            bpmFloor: factory.BpmFloor,
            bpmCeilings: null);
    }
}
