using Helium.Abstractions.Types;

namespace Helium.Api.Common.Ai;

/// <summary>
/// Reads and writes AI settings from the persisted app configuration. API keys and their purpose flags for every
/// provider are saved together in the same settings file, so switching the active provider does not clear any of
/// them. Non-secret settings are also kept in the local database so the UI can show a tooltip even when the secret
/// file cannot be decrypted.
/// </summary>
public interface IAiSettingsStore
{
    /// <summary>Returns the current settings with the persisted untagged track paths and track limit applied; secrets, keys, and purpose flags stay on the server.</summary>
    AiSettings Get();

    /// <summary>
    /// Persists settings but never the keys from Get, so keys are added only through WithApiKey.
    /// </summary>
    void Save(AiSettings settings);

    /// <summary>Returns the saved API key for a provider, or empty when no key has been saved.</summary>
    string GetApiKey(AiProvider provider);

    /// <summary>Returns a copy of <paramref name="settings"/> whose <see cref="AiSettings.ApiKeys"/> includes the supplied API key for <paramref name="provider"/>.</summary>
    AiSettings WithApiKey(AiSettings settings, AiProvider provider, string apiKey);
}
