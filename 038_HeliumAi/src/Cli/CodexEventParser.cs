/*
 * Parses Codex CLI output line by line into chat events and keeps state across lines: the thread
 * id, whether the turn has ended, and tool names keyed by item id. A tool call's start records its
 * name so that its completion, which may arrive many lines later, reports the same name. The
 * instance must therefore see one run's lines in order. Non-JSON, malformed or unknown lines give
 * no events, while turn.failed and error throw.
 */
using System.Text.Json;

namespace Helium.Ai.Cli;

/// <summary>
/// Turns the Codex CLI's JSON events, one object per line, into chat events.
/// </summary>
internal sealed class CodexEventParser : ICliEventParser
{
    private readonly Dictionary<string, string> _toolNames = new();

    public string CliName => CodexCli.DisplayName;

    public string? SessionId { get; private set; }

    public bool Completed { get; private set; }

    public IReadOnlyList<AiChatEvent> Parse(string line)
    {
        // Lines that do not begin with '{', including ones with leading spaces, give no events.
        if (!line.StartsWith('{'))
        {
            return Array.Empty<AiChatEvent>();
        }

        JsonDocument document;
        try
        {
            document = JsonDocument.Parse(line);
        }
        catch (JsonException)
        {
            return Array.Empty<AiChatEvent>();
        }

        using (document)
        {
            JsonElement root = document.RootElement;
            switch (GetString(root, "type"))
            {
                case "thread.started":
                    SessionId = GetString(root, "thread_id");
                    break;

                case "item.started" when root.TryGetProperty("item", out JsonElement started)
                                         && GetString(started, "type") == "mcp_tool_call":
                    string startedId = GetString(started, "id") ?? string.Empty;
                    _toolNames[startedId] = GetString(started, "tool") ?? string.Empty;
                    return [new AiToolCallStarted(startedId, _toolNames[startedId])];

                case "item.completed" when root.TryGetProperty("item", out JsonElement item):
                    switch (GetString(item, "type"))
                    {
                        // Message text is sent whole as one delta when the item completes; empty
                        // or missing text gives nothing.
                        case "agent_message" when GetString(item, "text") is { Length: > 0 } text:
                            return [new AiTextDelta(text)];
                        case "mcp_tool_call":
                            string id = GetString(item, "id") ?? string.Empty;
                            // The name falls back from the stored start name to the item's own
                            // tool field. Any status other than "failed", including none at all,
                            // counts as success.
                            return [new AiToolCallCompleted(id, _toolNames.GetValueOrDefault(id, GetString(item, "tool") ?? string.Empty),
                                GetString(item, "status") != "failed")];
                    }

                    break;

                case "turn.completed":
                    Completed = true;
                    // With no usage object both counts stay null. A usage object that lacks a
                    // token field gives 0 for it: {"input_tokens":10} yields 10 and 0.
                    long? input = null, output = null;
                    if (root.TryGetProperty("usage", out JsonElement usage) && usage.ValueKind == JsonValueKind.Object)
                    {
                        input = GetLong(usage, "input_tokens");
                        output = GetLong(usage, "output_tokens");
                    }

                    return [new AiTurnCompleted(input, output)];

                case "turn.failed":
                    // Completed is set before throwing so the caller still sees the turn as ended;
                    // a plain error event leaves it unchanged.
                    Completed = true;
                    throw new AiProviderException(
                        root.TryGetProperty("error", out JsonElement error) ? GetString(error, "message") ?? "Codex reported an error." : "Codex reported an error.");

                case "error":
                    throw new AiProviderException(GetString(root, "message") ?? "Codex reported an error.");
            }

            return Array.Empty<AiChatEvent>();
        }
    }

    private static string? GetString(JsonElement element, string property) =>
        element.ValueKind == JsonValueKind.Object
        && element.TryGetProperty(property, out JsonElement value)
        && value.ValueKind == JsonValueKind.String
            ? value.GetString()
            : null;

    private static long GetLong(JsonElement element, string property) =>
        element.TryGetProperty(property, out JsonElement value) && value.TryGetInt64(out long number) ? number : 0;
}
