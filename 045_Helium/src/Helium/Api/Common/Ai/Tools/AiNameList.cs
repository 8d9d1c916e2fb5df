namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// Envelope for tool results that return a flat list of names rather than per-track data.
/// </summary>
/// <param name="Count">Number of names returned in <see cref="Names"/>.</param>
/// <param name="Names">The names.</param>
public sealed record AiNameList(int Count, IReadOnlyList<string> Names);
