using Helium.Ai.Cli;
using Helium.Abstractions.Types;
using ModelContextProtocol.Client;
using Microsoft.Extensions.AI;
using System.Linq;

namespace Helium.Ai;

/// <summary>
/// Creates live AI sessions from user-selected AI settings.
/// </summary>
public sealed class AiChatSessionFactory : IAiChatSessionFactory
{
    private readonly ICliProcessRunner cliRunner;
    /// <summary>
    /// Caps how many model-to-tool round trips one user turn may take before function invocation
    /// stops looping.
    /// </summary>
    private const int MaxToolIterationsPerTurn = 20;
    /// <summary>
    /// Asks for a minimal reply so a key or CLI test costs as little output as possible; the answer
    /// itself is never checked.
    /// </summary>
    private const string TestPrompt = "Reply with the single word OK.";

    /// <summary>
    /// Initializes a new instance of the <see cref="AiChatSessionFactory"/> class.
    /// </summary>
    /// <param name="cliRunner">The CLI process runner.</param>
    public AiChatSessionFactory(ICliProcessRunner cliRunner) => this.cliRunner = cliRunner;

    /// <summary>
    /// Initializes a new instance of the <see cref="AiChatSessionFactory"/> class.
    /// </summary>
    public AiChatSessionFactory() : this(new CliProcessRunner())
    {
    }

    /// <summary>
    /// Creates and connects a new AI chat session.
    /// </summary>
    /// <param name="options">The session options.</param>
    /// <param name="cancellationToken">A token that can be used to cancel the operation.</param>
    /// <returns>The created session.</returns>
    public Task<IAiChatSession> CreateAsync(AiSessionOptions options, CancellationToken cancellationToken = default) =>
        options.ConnectionMode switch
        {
            AiConnectionMode.ApiKey => CreateApiKeySessionAsync(options, cancellationToken),
            AiConnectionMode.LocalCli => Task.FromResult<IAiChatSession>(CreateLocalCliSession(options)),
            _ => throw new ArgumentOutOfRangeException(nameof(options), options.ConnectionMode, null)
        };

    /// <summary>
    /// Makes one throwaway model call with the supplied key, destroying the client afterward.
    /// </summary>
    /// <param name="provider">The provider whose API is called.</param>
    /// <param name="apiKey">The key to test.</param>
    /// <param name="model">The model identifier.</param>
    /// <param name="cancellationToken">A token that can be used to cancel the operation.</param>
    public async Task TestApiKeyAsync(AiProvider provider, string apiKey, string model, CancellationToken cancellationToken = default)
    {
        // The client is built outside the try, so a failure in Create has nothing to dispose.
        var client = ApiKeyChatClientFactory.Create(provider, apiKey, model);
        try
        {
            // Success is simply that no exception escapes; the response content is ignored.
            await client.GetResponseAsync(TestPrompt, cancellationToken: cancellationToken);
        }
        finally
        {
            // Disposed whether the call succeeded or threw, so a test never leaves a client
            // behind.
            client?.Dispose();
        }
    }

    /// <summary>
    /// Runs one tool-free turn through the provider CLI to prove subscription auth.
    /// </summary>
    /// <param name="provider">The provider whose CLI is run.</param>
    /// <param name="model">The model identifier, or <c>null</c> for the CLI default.</param>
    /// <param name="workingDirectory">The disposable directory the CLI runs in.</param>
    /// <param name="cancellationToken">A token that can be used to cancel the operation.</param>
    public async Task TestLocalCliAsync(AiProvider provider, string? model, string workingDirectory, CancellationToken cancellationToken = default)
    {
        // Locating the CLI first means a missing install throws before the working directory is
        // created on disk.
        string executable = LocateRequiredCli(provider);
        Directory.CreateDirectory(workingDirectory);

        // No MCP config: the only effect is an answer, so a plain OK/not-OK is the whole result.
        var (command, parser) = provider switch
        {
            AiProvider.OpenAI => (CodexCli.ResolveExecutable(executable).CreateCommand(CodexCli.TestArguments(model), workingDirectory, TestPrompt), (ICliEventParser)new CodexEventParser()),
            _ => (new CliCommand(executable, ClaudeCodeCli.TestArguments(model), workingDirectory, TestPrompt), (ICliEventParser)new ClaudeCodeEventParser(false))
        };

        // Draining the stream runs the whole turn; the events are discarded, and any failure
        // surfaces as an exception from the enumeration.
        await foreach (var _ in CliTurn.RunAsync(cliRunner, command, parser, cancellationToken))
        {
        }
    }

    /// <summary>
    /// Locates a provider's CLI executable, or <c>null</c> when it isn't installed.
    /// </summary>
    /// <param name="provider">The provider to locate.</param>
    public string? LocateCli(AiProvider provider) => provider switch
    {
        AiProvider.Anthropic => ClaudeCodeCli.Locate(),
        AiProvider.OpenAI => CodexCli.Locate(),
        _ => null
    };

    private async Task<IAiChatSession> CreateApiKeySessionAsync(AiSessionOptions options, CancellationToken cancellationToken)
    {
        // Checked before connecting to the tool server, so a missing key never opens an MCP
        // connection.
        if (string.IsNullOrWhiteSpace(options.ApiKey))
            throw new ArgumentException("An API key is required.", nameof(options));

        // From here until the session is built, this method owns the MCP client and must dispose
        // it if anything throws.
        McpClient client = await ConnectMcpAsync(options, cancellationToken);
        bool created = false;
        try
        {
            // Tools are fetched once at creation, so the session only sees tools the server
            // exposed at this moment.
            IList<McpClientTool> tools = await client.ListToolsAsync(cancellationToken: cancellationToken);

            // Function invocation is layered over the provider client so tool calls are executed
            // and fed back automatically, up to the per-turn cap.
            IChatClient chatClient = ApiKeyChatClientFactory.Create(options.Provider, options.ApiKey, options.Model)
                .AsBuilder()
                .UseFunctionInvocation(configure: c => c.MaximumIterationsPerRequest = MaxToolIterationsPerTurn)
                .Build();

            // Blank parts are dropped before joining. With "Be brief" and no server instructions
            // the result is "Be brief"; with both blank it is an empty string, not null.
            string? systemPrompt = string.Join("\n\n", new[] { options.SystemPrompt, client.ServerInstructions }
                .Where(s => !string.IsNullOrWhiteSpace(s)));

            ChatClientSession session = new(chatClient, tools.ToArray(), systemPrompt, client, options.ResumeState);
            // Set only after the session has taken the client, so the finally block leaves it
            // alone on success.
            created = true;
            return session;
        }
        finally
        {
            // On success the session owns the client; on failure it's this factory's to dispose.
            if (!created)
                await client.DisposeAsync();
        }
    }

    private IAiChatSession CreateLocalCliSession(AiSessionOptions options)
    {
        // Throws for a provider without a CLI or a CLI that isn't installed, before the working
        // directory is validated.
        string executable = LocateRequiredCli(options.Provider);

        if (string.IsNullOrWhiteSpace(options.CliWorkingDirectory))
            throw new ArgumentException("A working directory is required.", nameof(options));

        // Only Claude and Codex get past LocateRequiredCli, so the default arm is reached only for
        // Claude.
        return options.Provider switch
        {
            AiProvider.OpenAI => new CodexSession(cliRunner, CodexCli.ResolveExecutable(executable), options.CliWorkingDirectory,
                options.Model, options.McpEndpoint, options.McpToken, options.SystemPrompt, options.ResumeState),
            _ => new ClaudeCodeSession(cliRunner, executable, options.CliWorkingDirectory,
                options.Model, options.McpEndpoint, options.McpToken, options.SystemPrompt, options.ResumeState)
        };
    }

    private string LocateRequiredCli(AiProvider provider)
    {
        // The display name is resolved first so the not-found error can name the CLI; providers
        // without a CLI throw here instead.
        string displayName = provider switch
        {
            AiProvider.Anthropic => "Claude Code",
            AiProvider.OpenAI => "Codex",
            _ => throw new NotSupportedException($"No local CLI is supported for {provider}.")
        };

        return LocateCli(provider) ?? throw new AiCliNotFoundException(displayName);
    }

    /// <summary>
    /// The token travels as a bearer header on every request to the tool server.
    /// </summary>
    private static Task<McpClient> ConnectMcpAsync(AiSessionOptions options, CancellationToken cancellationToken) =>
        McpClient.CreateAsync(new HttpClientTransport(new()
        {
            Name = "Helium",
            Endpoint = options.McpEndpoint,
            // Streamable HTTP, not the legacy SSE transport.
            TransportMode = HttpTransportMode.StreamableHttp,
            AdditionalHeaders = new Dictionary<string, string> { ["Authorization"] = $"Bearer {options.McpToken}" }
        }), cancellationToken: cancellationToken);

}
