/*
 * Runs API-key chat sessions from AiChatSessionFactory against a local chat server started by
 * ChatStandIn and a real MCP server with one tool. AiEndpointsFixture starts both once for the
 * test class and exposes the MCP address that every test's options use. The tests check the event
 * stream of a turn that calls the tool. They also check that ResumeState carries a conversation
 * into a new session, and how a refused or missing key fails.
 */
using System.ComponentModel;
using Helium.Abstractions.Types;
using Helium.Ai;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ModelContextProtocol.Server;
using OpenAiCompatible.StandIn;

namespace Helium.Ai.Tests;

/// <summary>The OpenAI stand-in (key "good-key") and a one-tool MCP server, both on loopback.</summary>
public sealed class AiEndpointsFixture : IAsyncLifetime
{
    private WebApplication _standIn;
    private WebApplication _mcp;

    public Uri McpEndpoint { get; private set; }

    public async Task InitializeAsync()
    {
        (_standIn, string baseUrl) = ChatStandIn.Start("good-key");
        // The chat server's address is passed through this process-wide environment variable,
        // which is set before any session is created.
        Environment.SetEnvironmentVariable("HELIUM_OPENAI_URL", baseUrl);

        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        // Port 0 lets the system pick a free port. The bound address is read back after the server
        // starts.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddMcpServer().WithHttpTransport().WithTools<LibraryTool>();
        _mcp = builder.Build();
        _mcp.MapMcp("/mcp");
        await _mcp.StartAsync();
        // The bound address is read only after StartAsync has completed, since the port is chosen
        // at start.
        string address = _mcp.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        McpEndpoint = new Uri(address.TrimEnd('/') + "/mcp");
    }

    public async Task DisposeAsync()
    {
        await _standIn.DisposeAsync();
        await _mcp.DisposeAsync();
    }

    [McpServerToolType]
    public sealed class LibraryTool
    {
        [McpServerTool(Name = "search_tracks"), Description("Searches tracks.")]
        public static string SearchTracks(string query) => $"3 tracks match {query}";
    }
}

public class ApiKeySessionTests : IClassFixture<AiEndpointsFixture>
{
    private readonly AiEndpointsFixture _endpoints;

    public ApiKeySessionTests(AiEndpointsFixture endpoints) => _endpoints = endpoints;

    /// <summary>
    /// Every option points at the fixture's endpoints. Only the key and the saved resume state
    /// change between tests.
    /// </summary>
    private AiSessionOptions Options(string apiKey, string resumeState = null) => new()
    {
        Provider = AiProvider.OpenAI,
        ConnectionMode = AiConnectionMode.ApiKey,
        Model = "stand-in",
        ApiKey = apiKey,
        McpEndpoint = _endpoints.McpEndpoint,
        McpToken = "token",
        SystemPrompt = "Be brief",
        ResumeState = resumeState
    };

    [Fact]
    public async Task Chat_turn_calls_an_mcp_tool_and_answers_from_its_result()
    {
        await using IAiChatSession session = await new AiChatSessionFactory().CreateAsync(Options("good-key"));

        List<AiChatEvent> events = new();
        // This message makes the local chat server request search_tracks with the query abba, as
        // the events below confirm.
        await foreach (AiChatEvent e in session.SendAsync("[[call search_tracks {\"query\":\"abba\"}]]"))
            events.Add(e);

        AiToolCallStarted started = Assert.Single(events.OfType<AiToolCallStarted>());
        Assert.Equal("search_tracks", started.ToolName);
        AiToolCallCompleted completed = Assert.Single(events.OfType<AiToolCallCompleted>());
        Assert.True(completed.Succeeded);
        Assert.Equal("search_tracks", completed.ToolName);
        // The tool's result text appears in the answer. Text may arrive in several deltas, so they
        // are joined before the check.
        Assert.Contains("3 tracks match abba", string.Concat(events.OfType<AiTextDelta>().Select(t => t.Text)));
        // The last event of the turn must be AiTurnCompleted, with a positive input token count.
        AiTurnCompleted done = Assert.IsType<AiTurnCompleted>(events[^1]);
        Assert.True(done.InputTokens > 0);
        Assert.NotNull(session.ResumeState);

        // The saved state continues the conversation in a new session.
        await using IAiChatSession resumed = await new AiChatSessionFactory().CreateAsync(Options("good-key", session.ResumeState));
        List<AiChatEvent> second = new();
        await foreach (AiChatEvent e in resumed.SendAsync("hello"))
            second.Add(e);
        Assert.Equal("Stand-in reply: hello", string.Concat(second.OfType<AiTextDelta>().Select(t => t.Text)));
        // The resumed session's history is longer than the first session's, so the earlier turn
        // was carried over and the new one added.
        Assert.True(((ChatClientSession)resumed).History.Count > ((ChatClientSession)session).History.Count);
    }

    [Fact]
    public async Task Rejected_key_fails_the_turn_and_leaves_no_history()
    {
        await using IAiChatSession session = await new AiChatSessionFactory().CreateAsync(Options("wrong-key"));

        // Creating the session with a wrong key succeeds. The failure comes as AiProviderException
        // only while the turn is enumerated.
        await Assert.ThrowsAsync<AiProviderException>(async () =>
        {
            await foreach (AiChatEvent _ in session.SendAsync("hello")) { }
        });
        // ResumeState stays null after the failed turn, so there is nothing to save.
        Assert.Null(session.ResumeState);
    }

    [Theory]
    [InlineData("good-key", true)]
    [InlineData("wrong-key", false)]
    public async Task Key_test_succeeds_only_with_an_accepted_key(string key, bool accepted)
    {
        // The key test is started before the branch and awaited in both branches, so any failure
        // appears only when it is awaited.
        Task test = new AiChatSessionFactory().TestApiKeyAsync(AiProvider.OpenAI, key, "stand-in");
        if (accepted)
            await test;
        else
            await Assert.ThrowsAsync<AiProviderException>(() => test);
    }

    [Theory]
    [InlineData(null)]
    [InlineData(" ")]
    public async Task Api_session_without_key_is_refused(string key)
    {
        // A null or whitespace key is refused at creation with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => new AiChatSessionFactory().CreateAsync(Options(key)));
    }
}
