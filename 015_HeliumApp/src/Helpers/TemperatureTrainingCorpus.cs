using System.Text.Json;
using System.Text.Json.Serialization;
using Helium.Audio.Analysis;
using Helium.SharedResources;

namespace Helium.App.Helpers;

/// <summary>
/// One labelled track: the user's assigned energy (1–10) plus the audio
/// features extracted from the file at the time. Persisted as JSON in the
/// application data folder. The corpus is the source of truth for training
/// the v2 calibration model.
/// </summary>
/// <param name="FileLastModifiedTicks">
/// File last-modified time (UTC ticks) at the moment features were last
/// extracted. Used to detect when the file has changed so cached features
/// are dropped on the next label update.
/// </param>
public sealed record CorpusEntry(
    string FullPath,
    float Label,
    DateTime LabeledAt,
    AudioFeatures? Features,
    DateTime? FeaturesExtractedAt,
    long FileLastModifiedTicks);

/// <summary>
/// Persistent training corpus for the v2 audio-analysis calibration model.
/// Each entry pairs a user-assigned ground-truth energy (1-10) with the
/// <see cref="AudioFeatures"/> extracted from the file. Stored as a JSON
/// array and loaded when the corpus is constructed.
/// </summary>
/// <remarks>
/// Singleton-shaped to keep the plumbing trivial. In-memory dictionary;
/// every mutation writes the whole file synchronously via <see cref="Save"/>.
/// </remarks>
public sealed class TemperatureTrainingCorpus
{
    private static TemperatureTrainingCorpus? _instance;
    private static readonly Lock SyncRoot = new();
    public const string FileName = "audio_analysis_training_corpus.json";

    public static TemperatureTrainingCorpus Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            using (SyncRoot.EnterScope())
            {
                // Double-checked creation: the first check skips the lock once the instance
                // exists, and ??= under the lock stops two racing threads from both loading the
                // file.
                _instance ??= new TemperatureTrainingCorpus(DefaultPath());
                return _instance;
            }
        }
    }

    /// <summary>
    /// Drop the singleton so the next access re-reads from the default path.
    /// </summary>
    public static void Reset()
    {
        using (SyncRoot.EnterScope())
        {
            // Callers that already hold the old instance keep using it; only later Instance reads
            // get a freshly loaded corpus.
            _instance = null;
        }
    }

    public string FilePath { get; }

    private readonly Dictionary<string, CorpusEntry> _entries;

    public TemperatureTrainingCorpus(string filePath)
    {
        FilePath = filePath;
        // Keys compare case-insensitively, so the same path written with a different letter case
        // updates one entry instead of creating two.
        _entries = new Dictionary<string, CorpusEntry>(StringComparer.OrdinalIgnoreCase);
        Load();
    }

    /// <summary>
    /// Snapshot of entries, ordered most-recent-first.
    /// </summary>
    public IReadOnlyList<CorpusEntry> All =>
        _entries.Values.OrderByDescending(e => e.LabeledAt).ToList();

    public int Count => _entries.Count;

    /// <summary>
    /// Add or update a labelled entry. Updates the label and timestamp;
    /// clears the cached features if the file on disk has changed since extraction.
    /// </summary>
    /// <returns>True when the cached features were retained.</returns>
    public bool Upsert(string fullPath, float label)
    {
        var now = DateTime.UtcNow;
        // Labels outside 1–10 are clamped, never rejected; for example 12 is stored as 10.
        var clampedLabel = Math.Clamp(label, 1f, 10f);
        // 0 means the modification time is unknown, either because the file is missing or because
        // reading it threw.
        var fileTicks = 0L;
        try
        {
            if (System.IO.File.Exists(fullPath))
            {
                fileTicks = System.IO.File.GetLastWriteTimeUtc(fullPath).Ticks;
            }
        }
        catch
        {
            // ignore; treat as unknown
        }

        if (_entries.TryGetValue(fullPath, out var existing))
        {
            // Features are kept only when the file is unchanged since extraction. An unknown time
            // (0) never counts as unchanged, so a missing file always drops the cached features.
            var preserveFeatures = existing.Features.HasValue
                                   && existing.FileLastModifiedTicks == fileTicks
                                   && fileTicks != 0;
            _entries[fullPath] = existing with
            {
                Label = clampedLabel,
                LabeledAt = now,
                Features = preserveFeatures ? existing.Features : null,
                FeaturesExtractedAt = preserveFeatures ? existing.FeaturesExtractedAt : null,
                FileLastModifiedTicks = preserveFeatures ? existing.FileLastModifiedTicks : 0
            };
            Save();
            return preserveFeatures;
        }

        _entries[fullPath] = new CorpusEntry(
            FullPath: fullPath,
            Label: clampedLabel,
            LabeledAt: now,
            Features: null,
            FeaturesExtractedAt: null,
            FileLastModifiedTicks: 0);
        Save();
        return false;
    }

    /// <summary>
    /// Attach freshly-extracted features to an existing labelled entry.
    /// No-op if the entry has no user ground truth in the corpus.
    /// </summary>
    public void StoreFeatures(string fullPath, AudioFeatures features)
    {
        // Features for unlabelled tracks are discarded, so the corpus only ever contains labelled
        // rows.
        if (!_entries.TryGetValue(fullPath, out var existing))
        {
            return;
        }
        var fileTicks = 0L;
        try
        {
            if (System.IO.File.Exists(fullPath))
            {
                fileTicks = System.IO.File.GetLastWriteTimeUtc(fullPath).Ticks;
            }
        }
        catch
        {
        }
        // The timestamp is taken now, after extraction, so a file that changed during analysis is
        // recorded with its newer time.
        _entries[fullPath] = existing with
        {
            Features = features,
            FeaturesExtractedAt = DateTime.UtcNow,
            FileLastModifiedTicks = fileTicks
        };
        Save();
    }

    public void Remove(string fullPath)
    {
        if (_entries.Remove(fullPath))
        {
            Save();
        }
    }

    private void Load()
    {
        try
        {
            if (!System.IO.File.Exists(FilePath))
            {
                return;
            }
            var json = System.IO.File.ReadAllText(FilePath);
            var loaded = JsonSerializer.Deserialize<List<CorpusEntry>>(json, JsonOpts);
            if (loaded == null)
            {
                return;
            }
            // Only clears after a successful parse; a JSON null literal leaves the dictionary as
            // it was.
            _entries.Clear();
            foreach (var entry in loaded)
            {
                // Duplicate paths in the file, including ones that differ only in case, collapse
                // to the last one read.
                _entries[entry.FullPath] = entry;
            }
        }
        catch
        {
            // Corrupted file → start with an empty corpus.
        }
    }

    private void Save()
    {
        try
        {
            var dir = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(dir) && !System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            // Entries are sorted by path so the file's order is stable across saves and does not
            // depend on dictionary order.
            var list = _entries.Values.OrderBy(e => e.FullPath).ToList();
            // The file is overwritten in place, not written atomically, so a crash mid-write
            // leaves a file that Load then treats as corrupt and replaces with an empty corpus.
            System.IO.File.WriteAllText(FilePath, JsonSerializer.Serialize(list, JsonOpts));
        }
        catch
        {
            // Best-effort persistence. The corpus-in-memory is still
            // usable for the current session.
        }
    }

    private static string DefaultPath()
    {
        return Path.Combine(CommonFolderHelpers.GetAppDataFolder(), FileName);
    }

    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        // Omit null fields when writing.
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        // Features carry NaN when extraction partially fails; allow round-trip.
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
    };
}
