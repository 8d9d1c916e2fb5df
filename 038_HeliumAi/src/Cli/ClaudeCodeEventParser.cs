/*
 * Turns each line the claude CLI writes in stream-json mode into zero or more AiChatEvent values.
 * Parse drops non-JSON, non-object and subagent lines, then dispatches on the "type" field. An
 * init system event records the session id and can check the helium MCP server's status. Text
 * deltas become AiTextDelta. Assistant tool_use blocks become AiToolCallStarted and store their
 * names in _toolNames, so later user tool_result blocks can report AiToolCallCompleted under the
 * same name. The result event sets SessionId and Completed, then either throws or reports token
 * usage. Because this state carries across calls, lines must reach one instance in output order.
 */
using System.Text.Json;

namespace Helium.Ai.Cli;

internal sealed class ClaudeCodeEventParser(bool requireHeliumMcp) : ICliEventParser
{
    private const string ToolPrefix = "mcp__helium__";
    /// <summary>
    /// Maps each tool call id to its name with the helium prefix removed. ParseToolUses fills it
    /// and ParseToolResults reads it, and a repeated id overwrites the earlier name.
    /// </summary>
    private readonly Dictionary<string, string> _toolNames = new();

    public string CliName => ClaudeCodeCli.DisplayName;

    public string? SessionId { get; private set; }

    public bool Completed { get; private set; }

    public IReadOnlyList<AiChatEvent> Parse(string line)
    {
        // A line that does not begin with '{', including an empty line, yields no events without
        // any attempt to parse it.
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
            // Malformed JSON is swallowed, so one bad line does not end the stream.
            return Array.Empty<AiChatEvent>();
        }

        using (document)
        {
            JsonElement root = document.RootElement;
            // Events that carry a string parent_tool_use_id are dropped along with non-object
            // roots, so only top-level output reaches the caller.
            if (root.ValueKind != JsonValueKind.Object || IsSubagentEvent(root))
            {
                return Array.Empty<AiChatEvent>();
            }

            return GetString(root, "type") switch
            {
                "system" => ParseSystem(root),
                "stream_event" => ParseStreamEvent(root),
                "assistant" => ParseToolUses(root),
                "user" => ParseToolResults(root),
                "result" => ParseResult(root),
                _ => new List<AiChatEvent>()
            };
        }
    }

    private List<AiChatEvent> ParseSystem(JsonElement root)
    {
        if (GetString(root, "subtype") != "init")
        {
            return new List<AiChatEvent>();
        }

        // This stays null if the init event has no string session_id.
        SessionId = GetString(root, "session_id");

        if (requireHeliumMcp)
        {
            // Takes the status of the first mcp_servers entry named helium. A missing array or a
            // missing entry gives null.
            string? status = root.TryGetProperty("mcp_servers", out JsonElement servers) && servers.ValueKind == JsonValueKind.Array
                ? servers.EnumerateArray()
                    .Where(server => GetString(server, "name") == ClaudeCodeCli.McpServerName)
                    .Select(server => GetString(server, "status"))
                    .FirstOrDefault()
                : null;

            // A status of null, "failed" or "needs-auth" aborts the turn, and any other status is
            // accepted.
            if (status is null or "failed" or "needs-auth")
            {
                throw new AiMcpConnectionException(
                    $"Claude Code could not connect to Helium's MCP server (status: {status ?? "missing"}).");
            }
        }

        return new List<AiChatEvent>();
    }

    private static List<AiChatEvent> ParseStreamEvent(JsonElement root)
    {
        // Only content_block_delta events whose delta is a text_delta carry text, and empty text
        // produces no event.
        if (root.TryGetProperty("event", out JsonElement inner)
            && GetString(inner, "type") == "content_block_delta"
            && inner.TryGetProperty("delta", out JsonElement delta)
            && GetString(delta, "type") == "text_delta")
        {
            string? text = GetString(delta, "text");
            if (text is { Length: > 0 })
            {
                return [new AiTextDelta(text)];
            }
        }

        return new List<AiChatEvent>();
    }

    private List<AiChatEvent> ParseToolUses(JsonElement root)
    {
        List<AiChatEvent> events = new();
        foreach (JsonElement block in ContentBlocks(root).Where(b => GetString(b, "type") == "tool_use"))
        {
            string? toolCallId = GetString(block, "id");
            // A tool_use block without a string id is skipped, because no later result could be
            // matched to it.
            if (toolCallId is null)
            {
                continue;
            }

            string toolName = GetString(block, "name") ?? string.Empty;
            // For example, "mcp__helium__search" becomes "search". Names from any other server are
            // kept whole.
            if (toolName.StartsWith(ToolPrefix, StringComparison.Ordinal))
            {
                toolName = toolName[ToolPrefix.Length..];
            }

            _toolNames[toolCallId] = toolName;
            events.Add(new AiToolCallStarted(toolCallId, toolName));
        }

        return events;
    }

    private List<AiChatEvent> ParseToolResults(JsonElement root)
    {
        List<AiChatEvent> events = new();
        foreach (JsonElement block in ContentBlocks(root).Where(b => GetString(b, "type") == "tool_result"))
        {
            string? toolCallId = GetString(block, "tool_use_id");
            if (toolCallId is null)
            {
                continue;
            }

            bool isError = block.TryGetProperty("is_error", out JsonElement errElement)
                && errElement.ValueKind == JsonValueKind.True;
            // A result whose id was never started reports an empty name. Success means is_error is
            // not the literal true.
            events.Add(new AiToolCallCompleted(
                toolCallId,
                _toolNames.GetValueOrDefault(toolCallId, string.Empty),
                !isError));
        }

        return events;
    }

    private List<AiChatEvent> ParseResult(JsonElement root)
    {
        // The init session id is kept when the result has none. Completed is set before the error
        // check, so it stays true even when this method throws.
        SessionId = GetString(root, "session_id") ?? SessionId;
        Completed = true;

        if (root.TryGetProperty("is_error", out JsonElement isError) && isError.ValueKind == JsonValueKind.True)
        {
            throw new AiProviderException(GetString(root, "result") ?? GetString(root, "subtype") ?? "Claude Code reported an error.", null);
        }

        long? inputTokens = null;
        long? outputTokens = null;
        if (root.TryGetProperty("usage", out JsonElement usage) && usage.ValueKind == JsonValueKind.Object)
        {
            // Input is the sum of three fields, with each missing one counted as 0, so 10 + 200 +
            // 5000 gives 5210. Without a usage object both counts stay null.
            inputTokens = GetLong(usage, "input_tokens") + GetLong(usage, "cache_creation_input_tokens") + GetLong(usage, "cache_read_input_tokens");
            outputTokens = GetLong(usage, "output_tokens");
        }

        return [new AiTurnCompleted(inputTokens, outputTokens)];
    }

    private static bool IsSubagentEvent(JsonElement root) =>
        root.TryGetProperty("parent_tool_use_id", out JsonElement parent) && parent.ValueKind == JsonValueKind.String;

    private static IEnumerable<JsonElement> ContentBlocks(JsonElement root)
    {
        if (!root.TryGetProperty("message", out JsonElement message)
            || !message.TryGetProperty("content", out JsonElement content)
            || content.ValueKind != JsonValueKind.Array)
        {
            return Enumerable.Empty<JsonElement>();
        }

        return content.EnumerateArray().ToList();
    }

    /// <summary>
    /// Returns null for a non-object element or for a missing or non-string value, so callers can
    /// pass any element without checking it first.
    /// </summary>
    private static string? GetString(JsonElement element, string property) =>
        element.ValueKind == JsonValueKind.Object
        && element.TryGetProperty(property, out JsonElement value)
        && value.ValueKind == JsonValueKind.String
            ? value.GetString()
            : null;

    /// <summary>
    /// A missing or non-integer value counts as 0. This is only called on usage after it has been
    /// checked to be an object.
    /// </summary>
    private static long GetLong(JsonElement element, string property) =>
        element.TryGetProperty(property, out JsonElement value) && value.TryGetInt64(out long number)
            ? number
            : 0;
}
