// Stand-in for an AI provider's OpenAI-compatible chat completions API (POST /v1/chat/completions,
// GET /v1/models), so the chat code runs end to end with no provider. Answers are computed from the
// request alone:
//   - a request whose last message is a tool result gets a text reply quoting that result;
//   - a user message holding [[call TOOL {json}]] gets a call of that tool (when the request offers it);
//   - any other user message gets "Stand-in reply: " and the message.
// With a key given, requests carrying another bearer key get 401 as the real API answers them.
// Both plain and streamed (server-sent events) answers are served.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace OpenAiCompatible.StandIn;

public static class ChatStandIn
{
    private static readonly Regex CallDirective = new(@"\[\[call\s+(?<name>[A-Za-z0-9_\-]+)\s*(?<args>\{.*?\})?\s*\]\]", RegexOptions.Singleline);

    /// <summary>Starts the server on 127.0.0.1 (port 0 picks a free one) and returns it with its base URL (ending in /v1).</summary>
    public static (WebApplication App, string BaseUrl) Start(string key = null, int port = 0)
    {
        WebApplication app = Build(new[] { $"http://127.0.0.1:{port}" }, key);
        app.StartAsync().GetAwaiter().GetResult();
        string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return (app, address.TrimEnd('/') + "/v1");
    }

    public static WebApplication Build(IEnumerable<string> urls, string key)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(urls.ToArray());
        WebApplication app = builder.Build();

        app.MapGet("/v1/models", (HttpContext context) => Authorized(context, key)
            ? Results.Json(new { @object = "list", data = new[] { new { id = "stand-in", @object = "model", owned_by = "stand-in" } } })
            : Unauthorized());

        app.MapPost("/v1/chat/completions", async (HttpContext context) =>
        {
            if (!Authorized(context, key))
            {
                await Unauthorized().ExecuteAsync(context);
                return;
            }

            // A body that is not JSON, or not a JSON object, throws here and ends the request with
            // a server error, where the real API answers 400.
            JsonObject request = (await JsonNode.ParseAsync(context.Request.Body))?.AsObject() ?? new JsonObject();
            Reply reply = Answer(request);
            // Any model name is echoed back, where the real API rejects a model it does not serve.
            string model = (string)request["model"] ?? "stand-in";
            string id = "chatcmpl-" + Guid.NewGuid().ToString("N");
            long created = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Token counts are estimates, not tokenizer counts: characters divided by four, at
            // least 1, plus 8 for a tool call, so a 40-character reply gives 10 completion tokens.
            int promptTokens = Math.Max(1, (request["messages"]?.ToJsonString().Length ?? 0) / 4);
            int completionTokens = Math.Max(1, (reply.Text?.Length ?? 0) / 4 + (reply.ToolName != null ? 8 : 0));
            JsonObject usage = new() { ["prompt_tokens"] = promptTokens, ["completion_tokens"] = completionTokens, ["total_tokens"] = promptTokens + completionTokens };

            if (request["stream"]?.GetValue<bool>() == true)
            {
                context.Response.ContentType = "text/event-stream";
                // The whole reply goes in one delta chunk together with the role, where the real
                // API streams the text or tool arguments over many chunks.
                JsonObject delta = new() { ["role"] = "assistant" };
                if (reply.ToolName != null)
                {
                    delta["tool_calls"] = new JsonArray(ToolCall(reply, index: true));
                }
                else
                {
                    delta["content"] = reply.Text;
                }

                await WriteEvent(context, Chunk(id, created, model, delta, null));
                await WriteEvent(context, Chunk(id, created, model, new JsonObject(), reply.ToolName != null ? "tool_calls" : "stop"));
                // The usage chunk is always sent, while the real API sends it only when
                // stream_options.include_usage is true.
                JsonObject usageChunk = Chunk(id, created, model, null, null);
                usageChunk["choices"] = new JsonArray();
                usageChunk["usage"] = usage;
                await WriteEvent(context, usageChunk);
                await context.Response.WriteAsync("data: [DONE]\n\n");
                return;
            }

            JsonObject message = new() { ["role"] = "assistant", ["content"] = reply.ToolName != null ? null : reply.Text };
            if (reply.ToolName != null)
            {
                message["tool_calls"] = new JsonArray(ToolCall(reply, index: false));
            }

            // Exactly one choice is returned, whatever n the request asks for.
            JsonObject response = new()
            {
                ["id"] = id,
                ["object"] = "chat.completion",
                ["created"] = created,
                ["model"] = model,
                ["choices"] = new JsonArray(new JsonObject
                {
                    ["index"] = 0,
                    ["message"] = message,
                    ["finish_reason"] = reply.ToolName != null ? "tool_calls" : "stop"
                }),
                ["usage"] = usage
            };
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(response.ToJsonString());
        });

        return app;
    }

    private sealed record Reply(string Text, string ToolName = null, string ToolArguments = null);

    private static Reply Answer(JsonObject request)
    {
        // A request without messages gets a reply to empty text instead of the 400 the real API
        // gives.
        JsonArray messages = request["messages"] as JsonArray ?? new JsonArray();
        JsonNode last = messages.LastOrDefault();
        string role = (string)last?["role"];
        string content = ContentText(last?["content"]);

        if (role == "tool")
        {
            return new Reply("Tool result: " + content);
        }

        Match call = CallDirective.Match(content);
        if (call.Success)
        {
            string name = call.Groups["name"].Value;
            bool offered = (request["tools"] as JsonArray)?.Any(t => (string)t?["function"]?["name"] == name) == true;
            if (offered)
            {
                return new Reply(null, name, call.Groups["args"].Success ? call.Groups["args"].Value : "{}");
            }

            return new Reply($"The tool {name} is not offered.");
        }

        return new Reply("Stand-in reply: " + content);
    }

    /// <summary>Content is a string or an array of parts with text.</summary>
    private static string ContentText(JsonNode content) => content switch
    {
        null => string.Empty,
        JsonArray parts => string.Concat(parts.Select(p => (string)p?["text"] ?? string.Empty)),
        JsonValue value when value.TryGetValue(out string text) => text,
        _ => content.ToJsonString()
    };

    private static JsonObject ToolCall(Reply reply, bool index)
    {
        JsonObject call = new()
        {
            ["id"] = "call_" + Guid.NewGuid().ToString("N")[..12],
            ["type"] = "function",
            ["function"] = new JsonObject { ["name"] = reply.ToolName, ["arguments"] = reply.ToolArguments }
        };
        if (index)
        {
            call["index"] = 0;
        }

        return call;
    }

    private static JsonObject Chunk(string id, long created, string model, JsonObject delta, string finishReason)
    {
        JsonObject chunk = new() { ["id"] = id, ["object"] = "chat.completion.chunk", ["created"] = created, ["model"] = model };
        if (delta != null)
        {
            chunk["choices"] = new JsonArray(new JsonObject { ["index"] = 0, ["delta"] = delta, ["finish_reason"] = finishReason });
        }

        return chunk;
    }

    private static async Task WriteEvent(HttpContext context, JsonObject chunk)
    {
        await context.Response.WriteAsync("data: " + chunk.ToJsonString() + "\n\n");
        await context.Response.Body.FlushAsync();
    }

    private static bool Authorized(HttpContext context, string key)
    {
        string header = context.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.Ordinal) || header.Length == "Bearer ".Length)
        {
            return false;
        }

        return key == null || header["Bearer ".Length..] == key;
    }

    private static IResult Unauthorized() => Results.Json(
        new { error = new { message = "Incorrect API key provided.", type = "invalid_request_error", code = "invalid_api_key" } },
        statusCode: StatusCodes.Status401Unauthorized);
}
