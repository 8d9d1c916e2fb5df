/*
 * Checks the local command-line sessions without running the real tools. ScriptedRunner plays back
 * lines as if printed by the process and records each CliCommand, so a test can check both the
 * mapped AiChatEvent stream and each run's arguments, standard input and environment.
 * ClaudeCodeSession and CodexSession turn their tool's JSON lines into text, tool-call and
 * turn-completed events. Each keeps a session or thread id as ResumeState for the next turn's
 * arguments. One test runs a real shell through CliProcessRunner, and the last checks that the
 * factory refuses a local CLI for a provider without one.
 */
using System.Runtime.CompilerServices;
using Helium.Abstractions.Types;
using Helium.Ai;
using Helium.Ai.Cli;

namespace Helium.Ai.Tests;

public class CliSessionTests
{
    /// <summary>Plays back fixed output lines and records the commands it was given.</summary>
    private sealed class ScriptedRunner(params string[] lines) : ICliProcessRunner
    {
        public List<CliCommand> Commands { get; } = new();

        public async IAsyncEnumerable<string> RunAsync(CliCommand command, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            Commands.Add(command);
            foreach (string line in lines)
            {
                // Task.Yield makes each line arrive asynchronously, as process output would,
                // rather than all at once.
                await Task.Yield();
                yield return line;
            }
        }
    }

    private static async Task<List<AiChatEvent>> Drain(IAiChatSession session, string message)
    {
        List<AiChatEvent> events = new();
        await foreach (AiChatEvent e in session.SendAsync(message))
            events.Add(e);
        return events;
    }

    /// <summary>
    /// Each test gets a new, unique directory name.
    /// </summary>
    private static string TempDir() => Path.Combine(Path.GetTempPath(), "helium-ai-" + Guid.NewGuid().ToString("N"));

    [Fact]
    public async Task Claude_code_turn_maps_stream_json_and_resumes_its_session()
    {
        // The first, plain-text line is not JSON and yields no event.
        ScriptedRunner runner = new(
            "verbose diagnostics",
            """{"type":"system","subtype":"init","session_id":"s-1","mcp_servers":[{"name":"helium","status":"connected"}]}""",
            """{"type":"stream_event","event":{"type":"content_block_delta","delta":{"type":"text_delta","text":"Hi"}}}""",
            """{"type":"assistant","message":{"content":[{"type":"tool_use","id":"t1","name":"mcp__helium__search_tracks"}]}}""",
            """{"type":"user","message":{"content":[{"type":"tool_result","tool_use_id":"t1","is_error":true}]}}""",
            """{"type":"assistant","parent_tool_use_id":"t1","message":{"content":[{"type":"tool_use","id":"t2","name":"sub"}]}}""",
            """{"type":"result","session_id":"s-2","usage":{"input_tokens":10,"cache_creation_input_tokens":2000,"cache_read_input_tokens":500,"output_tokens":7}}""");
        string dir = TempDir();
        await using ClaudeCodeSession session = new(runner, "claude", dir, "sonnet", new Uri("http://127.0.0.1:1/mcp"), "tok", "prompt");

        List<AiChatEvent> events = await Drain(session, "hello");

        // Several mappings are checked here. The tool name loses its mcp__helium__ prefix, and
        // is_error true becomes Succeeded false. The tool use under parent t1 yields no event.
        // Input tokens add the plain and both cache counts: 10 + 2000 + 500 = 2510.
        Assert.Equal(new AiChatEvent[]
        {
            new AiTextDelta("Hi"),
            new AiToolCallStarted("t1", "search_tracks"),
            new AiToolCallCompleted("t1", "search_tracks", false),
            new AiTurnCompleted(2510, 7)
        }, events);
        // ResumeState takes s-2 from the result line over s-1 from the init line.
        Assert.Equal("s-2", session.ResumeState);
        // The message goes to the process on standard input, and the first turn has no --resume
        // argument.
        Assert.Equal("hello", runner.Commands[0].StandardInput);
        Assert.DoesNotContain("--resume", runner.Commands[0].Arguments);

        await Drain(session, "again");
        // The next turn passes --resume, with the saved id as the last argument.
        Assert.Contains("--resume", runner.Commands[1].Arguments);
        Assert.Equal("s-2", runner.Commands[1].Arguments[^1]);
    }

    [Theory]
    [InlineData("""[{"name":"helium","status":"failed"}]""")]
    [InlineData("""[{"name":"other","status":"connected"}]""")]
    public async Task Claude_code_turn_fails_when_the_helium_mcp_server_is_not_connected(string servers)
    {
        // The init line must list a server named helium with status connected. A failed helium
        // server, or only another server, ends the turn with AiMcpConnectionException and no
        // resume id.
        ScriptedRunner runner = new("{\"type\":\"system\",\"subtype\":\"init\",\"session_id\":\"s\",\"mcp_servers\":" + servers + "}");
        await using ClaudeCodeSession session = new(runner, "claude", TempDir(), "", new Uri("http://127.0.0.1:1/mcp"), "tok", null);

        await Assert.ThrowsAsync<AiMcpConnectionException>(() => Drain(session, "hi"));
        Assert.Null(session.ResumeState);
    }

    [Theory]
    [InlineData("""{"type":"result","is_error":true,"result":"Not logged in"}""", "Not logged in")]
    [InlineData("""{"type":"stream_event","event":{"type":"message_start"}}""", "Claude Code ended without a result.")]
    public async Task Claude_code_turn_without_a_good_result_is_a_provider_error(string line, string message)
    {
        // After a good init, a result line with is_error throws with its result text. Output that
        // ends without any result line throws the fixed message instead. Neither case keeps a
        // resume id.
        ScriptedRunner runner = new(
            """{"type":"system","subtype":"init","session_id":"s","mcp_servers":[{"name":"helium","status":"connected"}]}""", line);
        await using ClaudeCodeSession session = new(runner, "claude", TempDir(), "", new Uri("http://127.0.0.1:1/mcp"), "tok", "p");

        AiProviderException ex = await Assert.ThrowsAsync<AiProviderException>(() => Drain(session, "hi"));
        Assert.Equal(message, ex.Message);
        Assert.Null(session.ResumeState);
    }

    [Fact]
    public async Task Codex_turn_maps_json_events_and_resumes_its_thread()
    {
        // An mcp_tool_call item maps to tool events matched by item id, and an agent_message item
        // to one whole text delta. turn.completed usage gives the token counts, and thread.started
        // gives the resume id.
        ScriptedRunner runner = new(
            """{"type":"thread.started","thread_id":"th-1"}""",
            """{"type":"item.started","item":{"id":"i1","type":"mcp_tool_call","server":"helium","tool":"search_tracks"}}""",
            """{"type":"item.completed","item":{"id":"i1","type":"mcp_tool_call","tool":"search_tracks","status":"completed"}}""",
            """{"type":"item.completed","item":{"id":"i2","type":"agent_message","text":"Found 3"}}""",
            """{"type":"turn.completed","usage":{"input_tokens":12,"output_tokens":3}}""");
        await using CodexSession session = new(runner, CodexCli.ResolveExecutable("codex"), TempDir(), "", new Uri("http://127.0.0.1:1/mcp"), "tok", "Be brief");

        List<AiChatEvent> events = await Drain(session, "find");

        Assert.Equal(new AiChatEvent[]
        {
            new AiToolCallStarted("i1", "search_tracks"),
            new AiToolCallCompleted("i1", "search_tracks", true),
            new AiTextDelta("Found 3"),
            new AiTurnCompleted(12, 3)
        }, events);
        Assert.Equal("th-1", session.ResumeState);
        // On the first turn the system prompt comes before the message, separated by a blank line.
        // The MCP token reaches the process through the HELIUM_MCP_TOKEN environment variable.
        Assert.Equal("Be brief\n\nfind", runner.Commands[0].StandardInput);
        Assert.Equal("tok", runner.Commands[0].Environment["HELIUM_MCP_TOKEN"]);

        await Drain(session, "more");
        // Later turns send only the message, and the arguments end with resume, the thread id and
        // "-".
        Assert.Equal("more", runner.Commands[1].StandardInput);
        Assert.Equal(new[] { "resume", "th-1", "-" }, runner.Commands[1].Arguments.TakeLast(3));
    }

    [Fact]
    public async Task Codex_failed_turn_is_a_provider_error()
    {
        // A turn.failed line throws AiProviderException carrying the error's message text.
        ScriptedRunner runner = new("""{"type":"turn.failed","error":{"message":"quota exceeded"}}""");
        await using CodexSession session = new(runner, new CliExecutable("codex", []), TempDir(), "", new Uri("http://127.0.0.1:1/mcp"), "tok", null);

        AiProviderException ex = await Assert.ThrowsAsync<AiProviderException>(() => Drain(session, "hi"));
        Assert.Equal("quota exceeded", ex.Message);
    }

    [Fact]
    public async Task Process_runner_streams_output_and_reports_a_failed_exit()
    {
        // The shell copies "first" from standard input with cat, and the following echo ends that
        // line. It then prints "second", writes "oops" to standard error and exits with 3.
        CliCommand command = new("/bin/sh", ["-c", "cat; echo; echo second; echo oops >&2; exit 3"], Path.GetTempPath(), "first");

        List<string> lines = new();
        CliProcessException ex = await Assert.ThrowsAsync<CliProcessException>(async () =>
        {
            await foreach (string line in new CliProcessRunner().RunAsync(command))
                lines.Add(line);
        });

        // Output lines stream out before the failure. The non-zero exit raises
        // CliProcessException, with the exit code and the standard error text as its message.
        Assert.Equal(new[] { "first", "second" }, lines);
        Assert.Equal(3, ex.ExitCode);
        Assert.Equal("oops", ex.Message);
    }

    [Fact]
    public async Task Local_cli_session_for_a_provider_without_a_cli_is_refused()
    {
        AiSessionOptions options = new()
        {
            Provider = AiProvider.Gemini,
            ConnectionMode = AiConnectionMode.LocalCli,
            Model = "m",
            McpEndpoint = new Uri("http://127.0.0.1:1/mcp"),
            McpToken = "t",
            CliWorkingDirectory = TempDir()
        };

        // The LocalCli mode is refused at creation with NotSupportedException for
        // AiProvider.Gemini.
        await Assert.ThrowsAsync<NotSupportedException>(() => new AiChatSessionFactory().CreateAsync(options));
    }
}
