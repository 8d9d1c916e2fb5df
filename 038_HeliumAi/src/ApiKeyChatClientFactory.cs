/*
 * Builds a chat client from an API key and model name. The provider value picks the Anthropic,
 * OpenAI or Gemini SDK, and each SDK client is adapted to IChatClient. Create wraps that result in
 * ProviderErrorChatClient, and the OpenAI path can be redirected through an environment variable.
 */
using Anthropic;
using Microsoft.Extensions.AI;
using OpenAI;
using Helium.Abstractions.Types;

namespace Helium.Ai;

internal static class ApiKeyChatClientFactory
{
    /// <summary>
    /// Passed as the default output-token cap for Anthropic only; the other providers get no
    /// default here.
    /// </summary>
    private const int AnthropicMaxOutputTokens = 16000;

    public static IChatClient Create(AiProvider provider, string apiKey, string model)
    {
        return new ProviderErrorChatClient(CreateProviderClient(provider, apiKey, model));
    }

    private static IChatClient CreateProviderClient(AiProvider provider, string apiKey, string model)
    {
        // Any enum value outside the three handled providers throws ArgumentOutOfRangeException
        // naming the argument.
        return provider switch
        {
            AiProvider.Anthropic => new AnthropicClient { ApiKey = apiKey }.AsIChatClient(
                model,
                defaultMaxOutputTokens: AnthropicMaxOutputTokens),
            AiProvider.OpenAI => CreateOpenAIClient(apiKey).GetChatClient(model).AsIChatClient(),
            AiProvider.Gemini => new Google.GenAI.Client(apiKey: apiKey).AsIChatClient(defaultModelId: model),
            _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null),
        };
    }

    /// <summary>
    /// HELIUM_OPENAI_URL, when set, points the OpenAI client at another OpenAI-compatible endpoint
    /// (e.g. a local stand-in at http://127.0.0.1:5598/v1).
    /// </summary>
    private static OpenAIClient CreateOpenAIClient(string apiKey)
    {
        // Blank or whitespace-only values count as unset and fall back to the default OpenAI
        // endpoint.
        string? endpoint = Environment.GetEnvironmentVariable("HELIUM_OPENAI_URL");
        return string.IsNullOrWhiteSpace(endpoint)
            ? new OpenAIClient(apiKey)
            : new OpenAIClient(new System.ClientModel.ApiKeyCredential(apiKey), new OpenAIClientOptions { Endpoint = new Uri(endpoint) });
    }
}
