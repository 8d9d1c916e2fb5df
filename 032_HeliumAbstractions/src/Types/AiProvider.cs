namespace Helium.Abstractions.Types;

/// <summary>
/// Supported ML / AI providers.
/// </summary>
public enum AiProvider
{
    /// <summary>
    /// Anthropic (Claude models).
    /// </summary>
    Anthropic = 0,

    /// <summary>
    /// OpenAI (GPT and o-series models).
    /// </summary>
    OpenAI = 1,

    /// <summary>
    /// Google (Gemini models).
    /// </summary>
    Gemini = 2
}
