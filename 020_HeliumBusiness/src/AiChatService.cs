/*
 * Turns the stored AI settings into a running chat session, and passes connection tests, CLI
 * lookup and conversation storage on to the injected factory and store. StartSessionAsync reads
 * provider, connection mode and model from the shared settings object on every call. It checks
 * that an API key exists when the mode needs one, starts the MCP server host, and only then asks
 * the session factory for a session. API keys enter and leave the settings dictionary only through
 * SetApiKey and GetSavedApiKey, which protect and unprotect them. ResolveModel applies the same
 * empty-model rule to tests and to real sessions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Helium.Ai;
using Helium.Abstractions.Types;
using Helium.App.Models;
using Helium.Business.Interfaces;
using Helium.Core.Utils.Win.Security;

namespace Helium.Business;

/// <summary>
/// Orchestrates the AI assistant: owns the local MCP server, builds the
/// per-provider Ai.Chat session and persists the API keys. Keys are
/// protected with <see cref="SecretProtector"/> so they are not stored
/// as clear text.
/// </summary>
public sealed class AiChatService : IAiChatService
{
    /// <summary>
    /// Passed unchanged as the system prompt of every session StartSessionAsync creates.
    /// </summary>
    private const string SystemPrompt =
        "You are the assistant inside Helium, a music library manager. Answer questions " +
        "about the user's own library using the Helium tools, and keep replies short. " +
        "Use Markdown for lists and tables.";

    private readonly IMcpServerHost _mcpServerHost;
    private readonly IAiChatSessionFactory _sessionFactory;
    private readonly HeliumGlobal _settings;
    private readonly string _cliWorkingDirectory;
    private readonly AiConversationStore _conversationStore;

    public AiChatService(
        IMcpServerHost mcpServerHost,
        IAiChatSessionFactory sessionFactory,
        HeliumGlobal settings,
        string cliWorkingDirectory,
        AiConversationStore conversationStore)
    {
        _mcpServerHost = mcpServerHost;
        _sessionFactory = sessionFactory;
        _settings = settings;
        _cliWorkingDirectory = cliWorkingDirectory;
        _conversationStore = conversationStore;
    }

    /// <inheritdoc />
    public bool HasApiKey(AiProvider provider)
    {
        // Reports only that an entry exists; the stored value is neither unprotected nor checked
        // here.
        return _settings.AiProtectedApiKeys.ContainsKey(provider);
    }

    /// <inheritdoc />
    public void SetApiKey(AiProvider provider, string apiKey)
    {
        // A blank or whitespace-only key clears the saved entry instead of storing an empty
        // secret; removing a provider with no entry does nothing.
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            _settings.AiProtectedApiKeys.Remove(provider);
            return;
        }

        // Trimmed before protection, so a pasted key with surrounding spaces is stored as the bare
        // key; an existing entry for the provider is overwritten.
        _settings.AiProtectedApiKeys[provider] = SecretProtector.Protect(apiKey.Trim());
    }

    /// <inheritdoc />
    public string? LocateCli(AiProvider provider)
    {
        return _sessionFactory.LocateCli(provider);
    }

    /// <inheritdoc />
    public Task TestConnectionAsync(
        AiProvider provider,
        AiConnectionMode mode,
        string? apiKey,
        string? model,
        CancellationToken cancellationToken = default)
    {
        // Local CLI tests need no key, so any apiKey argument is ignored on this path.
        if (mode == AiConnectionMode.LocalCli)
        {
            string? cliModel = ResolveModel(provider, mode, model);
            return _sessionFactory.TestLocalCliAsync(provider, cliModel, _cliWorkingDirectory, cancellationToken);
        }

        // A key typed by the user wins over the saved one; a blank argument falls back to the
        // saved key, and a missing saved key becomes an empty string.
        string key = string.IsNullOrWhiteSpace(apiKey) ? GetSavedApiKey(provider) ?? string.Empty : apiKey.Trim();

        if (string.IsNullOrEmpty(key))
        {
            // Since this method is not async, the exception reaches the caller from the call
            // itself rather than through the returned task.
            throw new AiAssistantNotReadyException(AiNotReadyReason.MissingApiKey);
        }

        return _sessionFactory.TestApiKeyAsync(provider, key, ResolveModel(provider, mode, model), cancellationToken);
    }

    /// <inheritdoc />
    public async Task<AiSessionStart> StartSessionAsync(AiConversationRecord? resumeFrom, CancellationToken cancellationToken = default)
    {
        AiProvider provider = _settings.AiProvider;
        AiConnectionMode mode = _settings.AiConnectionMode;

        // A saved conversation is only resumable against the same provider and mode
        // it was started with.
        string? resumeState = resumeFrom is not null && resumeFrom.Provider == provider && resumeFrom.ConnectionMode == mode
            ? resumeFrom.ResumeState
            : null;

        // Only the API-key mode uses a key; in local CLI mode the session options carry a
        // null key.
        string? apiKey = mode == AiConnectionMode.ApiKey ? GetSavedApiKey(provider) : null;

        // Checked before the MCP server is started, so a missing key never starts the server.
        if (mode == AiConnectionMode.ApiKey && string.IsNullOrEmpty(apiKey))
        {
            throw new AiAssistantNotReadyException(AiNotReadyReason.MissingApiKey);
        }

        // A failed start and a start without a Uri endpoint both count as unavailable; the pattern
        // also binds endpoint for the options below.
        if (!await _mcpServerHost.StartAsync().ConfigureAwait(true) || _mcpServerHost.Endpoint is not Uri endpoint)
        {
            throw new AiAssistantNotReadyException(AiNotReadyReason.McpServerUnavailable);
        }

        var options = new AiSessionOptions
        {
            Provider = provider,
            ConnectionMode = mode,
            Model = ResolveModel(provider, mode, _settings.AiModel),
            ApiKey = apiKey,
            McpEndpoint = endpoint,
            McpToken = _settings.McpServerToken,
            SystemPrompt = SystemPrompt,
            CliWorkingDirectory = _cliWorkingDirectory,
            ResumeState = resumeState
        };

        IAiChatSession session = await _sessionFactory.CreateAsync(options, cancellationToken).ConfigureAwait(true);

        // The last argument tells the caller whether a saved conversation was really resumed; it
        // is false when the provider or mode differed.
        return new AiSessionStart(session, options.Provider, mode, resumeState is not null);
    }

    /// <inheritdoc />
    public IReadOnlyList<AiConversationSummary> ListConversations()
    {
        return _conversationStore.List();
    }

    /// <inheritdoc />
    public AiConversationRecord? LoadConversation(Guid id)
    {
        return _conversationStore.Load(id);
    }

    /// <inheritdoc />
    public void SaveConversation(AiConversationRecord conversation)
    {
        _conversationStore.Save(conversation);
    }

    /// <inheritdoc />
    public void DeleteConversation(Guid id)
    {
        _conversationStore.Delete(id);
    }

    /// <summary>
    /// Returns null when no key is stored for the provider; otherwise the protected value is
    /// unprotected on each call.
    /// </summary>
    private string? GetSavedApiKey(AiProvider provider)
    {
        if (!_settings.AiProtectedApiKeys.TryGetValue(provider, out string? protectedKey))
        {
            return null;
        }

        return SecretProtector.Unprotect(protectedKey);
    }

    private static string ResolveModel(AiProvider provider, AiConnectionMode mode, string? model)
    {
        if (string.IsNullOrWhiteSpace(model))
        {
            // An empty model means "let the provider pick": the built-in catalog's
            // default unless a local CLI is used, the CLI's own default otherwise.
            return mode != AiConnectionMode.LocalCli ? AiModels.Default(provider) : string.Empty;
        }

        // A non-blank model is trimmed in either mode, so " m1 " becomes "m1".
        return model.Trim();
    }
}
