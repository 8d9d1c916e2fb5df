/*
 * Wraps another IChatClient so that failures from the Anthropic SDK, System.ClientModel and HTTP
 * calls surface as AiProviderException, keeping the original exception as the inner one. Both the
 * single-response and streaming paths apply the same catch rules. A cancellation that the caller
 * did not request is also wrapped.
 */
using System.ClientModel;
using Anthropic.Exceptions;
using Microsoft.Extensions.AI;

namespace Helium.Ai;

// Translates provider SDK exceptions to the catchable Helium.Ai.AiException family at the
// client boundary.
internal sealed class ProviderErrorChatClient(IChatClient innerClient) : DelegatingChatClient(innerClient)
{
    public override async Task<ChatResponse> GetResponseAsync(
        IEnumerable<ChatMessage> messages,
        ChatOptions? options = null,
        CancellationToken cancellationToken = default)
    {
        try
        {
            return await base.GetResponseAsync(messages, options, cancellationToken);
        }
        catch (AnthropicException ex) { throw Wrap(ex); }
        catch (ClientResultException ex) { throw Wrap(ex); }
        // Google.GenAI's ClientError and ServerError are HttpRequestExceptions, caught below.
        catch (HttpRequestException ex) { throw Wrap(ex); }
        catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested) { throw Wrap(ex); }
    }

    public override async IAsyncEnumerable<ChatResponseUpdate> GetStreamingResponseAsync(
        IEnumerable<ChatMessage> messages,
        ChatOptions? options = null,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        await using IAsyncEnumerator<ChatResponseUpdate> enumerator =
            base.GetStreamingResponseAsync(messages, options, cancellationToken).GetAsyncEnumerator(cancellationToken);

        // C# forbids yield return inside a try that has a catch, so only MoveNextAsync is guarded
        // and each item is yielded outside the try.
        while (true)
        {
            try
            {
                if (!await enumerator.MoveNextAsync())
                {
                    break;
                }
            }
            catch (AnthropicException ex) { throw Wrap(ex); }
            catch (ClientResultException ex) { throw Wrap(ex); }
            catch (HttpRequestException ex) { throw Wrap(ex); }
            catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested) { throw Wrap(ex); }

            yield return enumerator.Current;
        }
    }

    /// <summary>
    /// Copies the message and keeps the original exception as the inner exception.
    /// </summary>
    private static AiProviderException Wrap(Exception ex) => new(ex.Message, ex);
}
