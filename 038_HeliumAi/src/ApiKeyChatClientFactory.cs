using Anthropic;
using Microsoft.Extensions.AI;
using OpenAI;
using Helium.Abstractions.Types;

namespace Helium.Ai;

internal static class ApiKeyChatClientFactory
{
    /// <summary>
    /// Sets the output cap passed to the Anthropic client.
    /// </summary>
    private const int AnthropicMaxOutputTokens = 16000;

    public static IChatClient Create(AiProvider provider, string apiKey, string model)
    {
        // Every provider client is wrapped in ProviderErrorChatClient, so callers see one error
        // shape.
        return new ProviderErrorChatClient(CreateProviderClient(provider, apiKey, model));
    }

    private static IChatClient CreateProviderClient(AiProvider provider, string apiKey, string model)
    {
        return provider switch
        {
            AiProvider.Anthropic => new AnthropicClient { ApiKey = apiKey }.AsIChatClient(
                model,
                maxOutputTokens: AnthropicMaxOutputTokens),
            AiProvider.OpenAI => new OpenAIClient(apiKey).GetChatClient(model).AsIChatClient(),
            AiProvider.Gemini => new Google.GenAI.Client(apiKey: apiKey).AsIChatClient(model: model),
            _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null),
        };
    }
}
