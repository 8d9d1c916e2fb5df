/*
 * Streams one AI turn to the HTTP client as Server-Sent Events. Each event the turn yields is
 * serialized to JSON and written with its type as the SSE event name, and the turn is disposed
 * once the stream ends or fails.
 */
using System.Net.ServerSentEvents;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;

namespace Helium.Api.Common.Ai;

/// <summary>Formats a turn's events as a Server-Sent Events response.</summary>
public sealed class AiEventStreamResult : IActionResult
{
    /// <summary>
    /// Web defaults give camelCase property names, and null properties are left out of each event's
    /// JSON.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    private AiTurn _turn;
    private string _message;
    private string _userMessage;

    public AiEventStreamResult(AiTurn turn, string message, string userMessage)
    {
        _turn = turn;
        _message = message;
        _userMessage = userMessage;
    }

    public async Task ExecuteResultAsync(ActionContext context)
    {
        // The await using disposes the turn after streaming, including when the client disconnects
        // and the write is cancelled.
        await using var turn = _turn;
        var response = context.HttpContext.Response;
        response.ContentType = "text/event-stream";
        response.Headers.CacheControl = "no-cache";
        // Keep reverse proxies (nginx, Caddy, ...) from buffering the response.
        response.Headers["X-Accel-Buffering"] = "no";
        // Turning off response buffering sends each event as soon as it is written, not when the
        // body completes.
        context.HttpContext.Features.Get<Microsoft.AspNetCore.Http.Features.IHttpResponseBodyFeature>()?.DisableBuffering();
        var cancellationToken = context.HttpContext.RequestAborted;
        await SseFormatter.WriteAsync(ToSseItems(cancellationToken), response.Body, cancellationToken);
    }

    private async IAsyncEnumerable<SseItem<string>> ToSseItems(
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // RequestAborted flows into SendAsync, so a client that disconnects stops the turn's event
        // stream.
        await foreach (var streamEvent in _turn.SendAsync(_message, _userMessage, cancellationToken))
            yield return new SseItem<string>(
                JsonSerializer.Serialize(streamEvent, JsonOptions), streamEvent.Type);
    }
}
