using System.Text.Json.Serialization;
using Helium.Abstractions.Types;

namespace Helium.Api.Common.Ai;

/// <summary>
/// Current AI configuration as exposed to the settings UI. API keys are never
/// returned — only whether one has been stored per provider.
/// </summary>
public sealed record AiSettingsViewModel
{
    /// <summary>
    /// Serialized as the enum member name rather than its number, so the UI sees and sends readable
    /// provider names.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter<AiProvider>))]
    public AiProvider Provider { get; init; }

    [JsonConverter(typeof(JsonStringEnumConverter<AiConnectionMode>))]
    public AiConnectionMode ConnectionMode { get; init; }

    public string Model { get; init; } = string.Empty;

    public int DailyMessageLimit { get; init; }

    /// <summary>Keyed by <see cref="AiProvider"/> wire value.</summary>
    public Dictionary<string, bool> HasApiKey { get; init; } = new();

    /// <summary>Local OS account the local CLI runs as (health check only).</summary>
    public string CliRunsAs { get; init; } = string.Empty;

    /// <summary>Configured CLI executable path, keyed by <see cref="AiProvider"/> wire value (empty = not set).</summary>
    public Dictionary<string, string> CliPaths { get; init; } = new();

    /// <summary>Model suggestions per provider for the settings UI (not validation).</summary>
    public Dictionary<string, IReadOnlyList<string>> SuggestedModels { get; init; } = new();
}

/// <summary>Save the whole AI configuration in one go.</summary>
public sealed record AiSettingsRequest
{
    [JsonConverter(typeof(JsonStringEnumConverter<AiProvider>))]
    public AiProvider Provider { get; init; }

    [JsonConverter(typeof(JsonStringEnumConverter<AiConnectionMode>))]
    public AiConnectionMode ConnectionMode { get; init; }

    /// <summary>
    /// Null means the request carries no model value; the wire format does not distinguish it from
    /// an omitted field.
    /// </summary>
    public string? Model { get; init; }

    /// <summary>Empty/null leaves the stored key unchanged; empty for a provider that doesn't need one (CLI).</summary>
    public string? ApiKey { get; init; }

    /// <summary>
    /// Nullable so a client can omit the limit; zero and negative values are not rejected by this
    /// type.
    /// </summary>
    public int? DailyMessageLimit { get; init; }
}

/// <summary>One chat turn. The <see cref="AiContext"/> is built server-side from these tokens.</summary>
public sealed record AiChatRequest
{
    public Guid? ConversationId { get; init; }
    public string Message { get; init; } = string.Empty;
    public AiNowPlaying? NowPlaying { get; init; }
    public AiActiveView? ActiveView { get; init; }
}

public sealed record AiNowPlaying
{
    /// <summary>
    /// Required by the record shape, but any integer deserializes; existence of the track is not
    /// checked here.
    /// </summary>
    public int TrackId { get; init; }
    public double? PositionSeconds { get; init; }
    /// <summary>
    /// Defaults to an empty list when the client omits it, so readers never see null from
    /// deserialization.
    /// </summary>
    public IReadOnlyList<int> UpNextTrackIds { get; init; } = [];
}

public sealed record AiActiveView
{
    /// <summary>
    /// Bound applied by Capped(); e.g. a view of 1500 track ids is cut to the first 1000, keeping
    /// list order.
    /// </summary>
    public const int MaxTracks = 1000;

    public string Path { get; init; } = string.Empty;
    public IReadOnlyList<int> TrackIds { get; init; } = [];
    public IReadOnlyList<int> SelectedTrackIds { get; init; } = [];

    /// <summary>Caps both lists at <see cref="MaxTracks"/>.</summary>
    public AiActiveView Capped() => this with
    {
        TrackIds = TrackIds.Take(MaxTracks).ToList(),
        SelectedTrackIds = SelectedTrackIds.Take(MaxTracks).ToList()
    };
}
