using System.Text.Json.Serialization;

namespace Helium.Api.Common.Ai;

/// <summary>Why the chat button cannot be used for the current request.</summary>
[JsonConverter(typeof(JsonStringEnumConverter<AiNotReadyReason>))]
public enum AiNotReadyReason
{
    /// <summary>
    /// Serialized by name through the string enum converter, so renaming a member changes the JSON
    /// the client sees.
    /// </summary>
    NotPremium,
    MissingApiKey,
    AdminOnly,
    CliNotFound,
    McpUnavailable,
    /// <summary>The caller has used today's shared AI allowance, covering chat and tagging.</summary>
    DailyLimitReached
}
