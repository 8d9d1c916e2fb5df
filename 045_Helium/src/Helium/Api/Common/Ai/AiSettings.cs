using System.Text.Json;
using Microsoft.AspNetCore.DataProtection;
using Helium.Abstractions;
using Helium.Abstractions.Types;
using Helium.Api.Models.Json;

namespace Helium.Api.Common.Ai;

/// <summary>
/// Operator-chosen AI configuration. Lives in the configuration directory. Provider
/// secrets are never serialized in plain form – they are stored in
/// <see cref="ProtectedApiKeys"/>, keyed by provider so switching providers keeps each key.
/// </summary>
public sealed record AiSettings
{
    public AiProvider Provider { get; init; } = AiProvider.Anthropic;

    public AiConnectionMode ConnectionMode { get; init; } = AiConnectionMode.ApiKey;

    public string? Model { get; init; }

    public int DailyMessageLimit { get; init; }

    public Dictionary<AiProvider, string> ProtectedApiKeys { get; init; } = new();
}

/// <summary>
/// Persists <see cref="AiSettings"/> as <c>ai-settings.json</c> in the configuration directory.
/// </summary>
public interface IAiSettingsStore
{
    AiSettings Get();

    void Save(AiSettings settings);

    /// <summary>Returns the decrypted key for a provider, or <c>null</c> when none is stored</summary>
    string? GetApiKey(AiProvider provider);

    /// <summary>Sets (or, with a blank key, clears) a provider's encrypted key</summary>
    AiSettings WithApiKey(AiSettings settings, AiProvider provider, string? apiKey);
}

/// <inheritdoc />
public sealed class AiSettingsStore : IAiSettingsStore
{
    private const string FileName = "ai-settings.json";

    private readonly IDataProtector _protector;
    private readonly string _directory;
    private readonly string _path;
    private readonly object _lock = new();

    private AiSettings? _cached;

    public AiSettingsStore(string configurationDirectory, IDataProtectionProvider dataProtectionProvider)
    {
        // The purpose string isolates these ciphertexts; changing it makes every stored key
        // unreadable, and GetApiKey then returns null.
        _protector = dataProtectionProvider.CreateProtector("Helium.Streamer.AiApiKeys");
        _directory = configurationDirectory;
        _path = Path.Combine(configurationDirectory, FileName);
    }

    public AiSettings Get()
    {
        lock (_lock)
        {
            // The first read loads from disk once; later reads see only what Save cached, so edits
            // made to the file while running are ignored.
            return _cached ??= Load();
        }
    }

    public void Save(AiSettings settings)
    {
        lock (_lock)
        {
            Directory.CreateDirectory(_directory);
            // The file is written before the cache is updated, so a failed write throws and leaves
            // the previous settings in memory.
            File.WriteAllText(_path, JsonSerializer.Serialize(settings, ApiJsonOptions.Default));
            _cached = settings;
        }
    }

    public string? GetApiKey(AiProvider provider)
    {
        if (!Get().ProtectedApiKeys.TryGetValue(provider, out var protectedKey))
        {
            return null;
        }

        try
        {
            // Decrypted on every call; the plain key is never cached or persisted.
            return _protector.Unprotect(protectedKey);
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            // Key material changed (data protection keys regenerated); the stored key is no
            // longer readable. Treat it as absent rather than failing requests.
            return null;
        }
    }

    public AiSettings WithApiKey(AiSettings settings, AiProvider provider, string? apiKey)
    {
        // Copies the dictionary so the settings instance passed in, possibly the cached one, is
        // never mutated.
        var keys = new Dictionary<AiProvider, string>(settings.ProtectedApiKeys);
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            keys.Remove(provider);
        }
        else
        {
            // Trimmed before encryption, so pasted whitespace never becomes part of the key.
            keys[provider] = _protector.Protect(apiKey.Trim());
        }

        // Returns a new record only; nothing is persisted until Save is called with it.
        return settings with {ProtectedApiKeys = keys};
    }

    private AiSettings Load()
    {
        if (!File.Exists(_path))
        {
            return new AiSettings();
        }

        try
        {
            var json = File.ReadAllText(_path);
            // A file containing only "null" deserializes to null and falls back to defaults, as
            // does malformed JSON.
            return JsonSerializer.Deserialize<AiSettings>(json, ApiJsonOptions.Default) ?? new AiSettings();
        }
        catch (JsonException)
        {
            return new AiSettings();
        }
    }
}
