using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Ai;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai;

/// <summary>
/// Runs the Helium chat assistant: gates it, gives each conversation its own provider session, and
/// records usage.
/// </summary>
public sealed class AiChatService : IAiChatService
{
    /// <summary>
    /// Given to every conversation. Kept short because it competes with the library data the model
    /// retrieves through tools.
    /// </summary>
    private const string SystemPrompt =
        "You are the assistant inside Helium Streamer, a web player for the user's own music library. " +
        "Answer questions about the library using the Helium tools, and keep replies short. " +
        "Use Markdown for lists and tables.";

    /// <summary>
    /// The most queued tracks resolved into a turn's context, whichever way they were queued. Auto
    /// mode seeds its queue with a full page of tracks, so resolving the queue whole would spend a
    /// database lookup per seed on what is only a hint.
    /// </summary>
    private const int MaxUpNextInContext = 3;

    private readonly IAiConversationRegistry registry;
    private readonly IAiSettingsStore settingsStore;
    private readonly IAiChatSessionFactory sessionFactory;
    private readonly IAiMcpEndpoint mcpEndpoint;
    private readonly IPremiumVersionValidator premiumVersionValidator;
    private readonly IUserService userService;
    private readonly ITrackService trackService;
    private readonly IAiUsageTracker usageTracker;
    private readonly AiAssistantPaths paths;
    private readonly IAiConversationHistory history;
    private readonly Helium.Api.Models.Interfaces.Cache.ITracksCache tracksCache;
    private readonly IImLog log;

    /// <summary>
    /// Initializes a new instance of the <see cref="AiChatService"/> class.
    /// </summary>
    public AiChatService(IAiConversationRegistry registry, IAiSettingsStore settingsStore,
        IAiChatSessionFactory sessionFactory, IAiMcpEndpoint mcpEndpoint,
        IPremiumVersionValidator premiumVersionValidator, IUserService userService, ITrackService trackService,
        IAiUsageTracker usageTracker, AiAssistantPaths paths, IAiConversationHistory history,
        Helium.Api.Models.Interfaces.Cache.ITracksCache tracksCache, IImLog log)
    {
        this.registry = registry;
        this.settingsStore = settingsStore;
        this.sessionFactory = sessionFactory;
        this.mcpEndpoint = mcpEndpoint;
        this.premiumVersionValidator = premiumVersionValidator;
        this.userService = userService;
        this.trackService = trackService;
        this.usageTracker = usageTracker;
        this.paths = paths;
        this.history = history;
        this.tracksCache = tracksCache;
        this.log = log;
    }

    /// <inheritdoc />
    public AiStatusViewModel GetStatus(int userId)
    {
        var settings = this.settingsStore.Get();
        var isAdmin = this.IsAdmin(userId);

        // Only API-mode non-admins have a quota, and a limit of zero means unlimited. For example,
        // with a limit of 20 and 23 used, the remaining count clamps to 0 rather than going
        // negative. In other cases the remaining count is null.
        var limited = IsLimited(settings, isAdmin);
        var remaining = limited
            ? Math.Max(0, settings.DailyMessageLimit - this.usageTracker.UsedToday(userId))
            : (int?)null;

        // An unready reason from the setup checks wins over the quota reason. The daily-limit
        // reason only applies once everything else is ready.
        var reason = this.GetNotReadyReason(settings, isAdmin) ??
                     (remaining == 0 ? AiNotReadyReason.DailyLimitReached : null);

        return new AiStatusViewModel
        {
            IsReady = reason == null,
            NotReadyReason = reason,
            IsAdmin = isAdmin,
            Provider = settings.Provider,
            ConnectionMode = settings.ConnectionMode,
            Model = ResolveModel(settings.Provider, settings.ConnectionMode, settings.Model),
            RemainingMessagesToday = remaining
        };
    }

    /// <inheritdoc />
    public async Task<AiTurn> BeginTurnAsync(int userId, Guid? conversationId, CancellationToken cancellationToken)
    {
        var settings = this.settingsStore.Get();
        var isAdmin = this.IsAdmin(userId);

        // Checked before consuming quota, so an unready assistant never costs a message.
        if (this.GetNotReadyReason(settings, isAdmin) is { } reason)
        {
            throw new AiAssistantNotReadyException(reason);
        }

        if (IsLimited(settings, isAdmin) && !this.usageTracker.TryConsume(userId, settings.DailyMessageLimit))
        {
            throw new AiAssistantNotReadyException(AiNotReadyReason.DailyLimitReached);
        }

        // An id found in memory is reused; an unknown id is rebuilt from saved history, and a
        // missing record throws NotFound. Without an id, a fresh conversation is registered. Quota
        // has already been consumed by this point, so a NotFound or busy failure still costs a
        // message.
        var conversation = conversationId is { } id ? this.registry.Get(userId, id) ?? this.Reopen(userId, id) : this.registry.Create(userId);

        // A zero timeout means a second request on a busy conversation fails at once instead of
        // queueing behind the running turn.
        if (!await conversation.TurnLock.WaitAsync(0, cancellationToken))
        {
            throw new AiConversationBusyException();
        }

        // Held until the turn finishes; this method's part of the work ends holding it.
        var started = false;

        try
        {
            // The conversation may have been closed while this request waited for a turn.
            if (conversation.IsClosed)
            {
                throw new NotFoundException($"Conversation {conversation.Id} has ended.");
            }

            conversation.Touch();

            var persistence = new AiTurnPersistence(this.history, settings.Provider, settings.ConnectionMode);

            // The session is made only once a turn can run, so merely opening the chat never spends
            // a provider request. Provider conversation state does not survive a restart, so after
            // one the provider session is remade from the loaded transcript rather than lost.
            //
            // CLI modes expire that state on their own schedule—Codex with its server, Claude Code
            // with the conversation itself—so remaking needs a way to tell "already restored" from
            // "expired": a saved conversation with a resume state came back intact, and one without
            // had that state rejected and the transcript speaking for itself. Both the provider and
            // the connection mode are part of the saved state's identity, so switching either stops
            // potential cross-application of states to a new conversation.
            if (conversation.Session == null)
            {
                var saved = conversation.Saved;
                // Saved resume state is used only when both provider and connection mode match the
                // current settings. A switch in either drops the state, and the turn then starts
                // from the transcript alone.
                var resumeState = saved != null && saved.Provider == settings.Provider &&
                                  saved.ConnectionMode == settings.ConnectionMode ? saved.ResumeState : null;
                conversation.Session = await this.sessionFactory.CreateAsync(this.CreateOptions(settings, conversation, resumeState), cancellationToken);

                // ContextLost is true only when a saved state existed but was discarded by that
                // mismatch. StartWithoutContext is offered only for CLI sessions that were given a
                // resume state, so the turn can retry fresh if the CLI rejects it.
                persistence = persistence with
                {
                    ContextLost = saved?.ResumeState != null && resumeState == null,
                    StartWithoutContext = resumeState != null && settings.ConnectionMode == AiConnectionMode.LocalCli
                        ? ct => this.sessionFactory.CreateAsync(this.CreateOptions(settings, conversation, null), ct)
                        : null
                };
            }

            // Success transfers ownership of the turn lock to the returned AiTurn. Every exit
            // before this point, including thrown exceptions, releases it in the finally block
            // below.
            started = true;
            return new AiTurn(conversation, this.log, settings.ConnectionMode == AiConnectionMode.LocalCli, persistence);
        }
        finally
        {
            if (!started)
            {
                conversation.TurnLock.Release();
            }
        }
    }

    /// <inheritdoc />
    public Task EndConversationAsync(int userId, Guid conversationId)
    {
        return this.registry.RemoveAsync(userId, conversationId);
    }

    /// <inheritdoc />
    public IReadOnlyList<AiConversationSummary> ListConversations(int userId)
    {
        return this.history.List(userId);
    }

    /// <inheritdoc />
    public AiConversationView GetConversation(int userId, Guid conversationId)
    {
        var record = this.history.Load(userId, conversationId) ?? throw new NotFoundException($"Conversation {conversationId} was not found.");
        return AiConversationViews.From(record, this.LoadTracks);
    }

    /// <inheritdoc />
    public async Task DeleteConversationAsync(int userId, Guid conversationId)
    {
        // The live session is removed before the saved history is deleted.
        await this.registry.RemoveAsync(userId, conversationId);
        this.history.Delete(userId, conversationId);
    }

    /// <summary>
    /// Rebuilds an in-memory conversation from its saved transcript, under the id it was saved with.
    /// </summary>
    private AiConversation Reopen(int userId, Guid conversationId)
    {
        var record = this.history.Load(userId, conversationId) ?? throw new NotFoundException($"Conversation {conversationId} was not found.");
        var conversation = this.registry.Create(userId, conversationId);
        // The null-coalescing assignment leaves any Saved value already present on the registry's
        // instance untouched.
        conversation.Saved ??= record;
        return conversation;
    }

    private IReadOnlyList<TrackViewModel> LoadTracks(IReadOnlyList<int> trackIds)
    {
        // Distinct ids keep the cache lookup small. The original order and any duplicates are then
        // rebuilt from trackIds, and ids missing from the cache are silently dropped.
        var byId = this.tracksCache.GetByIdList(trackIds.Distinct().ToList()).Item1.ToDictionary(t => t.Id);
        return trackIds.Where(byId.ContainsKey).Select(id => byId[id]).ToList();
    }

    /// <inheritdoc />
    public AiSettingsViewModel GetSettings()
    {
        var settings = this.settingsStore.Get();
        var providers = Enum.GetValues<AiProvider>();

        // Keys are never returned, only whether one is stored; providers are keyed by their wire
        // (enum member) name.
        return new AiSettingsViewModel
        {
            Provider = settings.Provider,
            ConnectionMode = settings.ConnectionMode,
            Model = settings.Model ?? string.Empty,
            DailyMessageLimit = settings.DailyMessageLimit,
            HasApiKey = providers.ToDictionary(p => p.ToString(), p => settings.ProtectedApiKeys.ContainsKey(p)),
            CliRunsAs = CliAccount.Current,
            CliPaths = providers.ToDictionary(p => p.ToString(), p => this.sessionFactory.LocateCli(p) ?? string.Empty),
            SuggestedModels = providers.ToDictionary(p => p.ToString(), AiModels.Suggested)
        };
    }

    /// <inheritdoc />
    public void UpdateSettings(AiSettingsRequest request)
    {
        var updated = this.settingsStore.Get() with
        {
            Provider = request.Provider,
            ConnectionMode = request.ConnectionMode,
            Model = string.IsNullOrWhiteSpace(request.Model) ? null : request.Model.Trim(),
        };

        if (request.DailyMessageLimit is { } limit)
        {
            // A negative limit is stored as 0, which disables the quota. A null limit leaves the
            // saved value unchanged.
            updated = updated with { DailyMessageLimit = Math.Max(0, limit) };
        }

        // A null key keeps the stored key. Any non-null value, even an empty one, is handed to
        // WithApiKey for this provider.
        if (request.ApiKey != null)
        {
            updated = this.settingsStore.WithApiKey(updated, request.Provider, request.ApiKey);
        }

        this.settingsStore.Save(updated);
    }

    /// <inheritdoc />
    public async Task TestConnectionAsync(AiSettingsRequest request, CancellationToken cancellationToken)
    {
        var model = ResolveModel(request.Provider, request.ConnectionMode, request.Model);

        if (request.ConnectionMode == AiConnectionMode.LocalCli)
        {
            // Opens a real, short-lived Helium session rather than only checking that the binary
            // answers, so usable sign-in means ready for a first message rather than only valid
            // login metadata. Codex and Claude Code differ in how they prove that access.
            try
            {
                await this.sessionFactory.TestLocalCliAsync(request.Provider, model, this.paths.CliWorkingDirectory, cancellationToken);
            }
            catch (AiProviderException ex)
            {
                // The provider's message is rewritten into account guidance, and the original
                // exception is kept as the inner exception.
                throw new AiProviderException(CliAccount.Explain(ex.Message), ex);
            }

            return;
        }

        // A blank key in the request falls back to the stored key, so a saved key can be tested
        // without re-entering it.
        var apiKey = string.IsNullOrWhiteSpace(request.ApiKey)
            ? this.settingsStore.GetApiKey(request.Provider)
            : request.ApiKey.Trim();

        if (string.IsNullOrEmpty(apiKey))
        {
            throw new AiAssistantNotReadyException(AiNotReadyReason.MissingApiKey);
        }

        // Opens a real, short-lived Helium session (with its tool list) rather than only probing
        // the provider's model list—the same check a first message would hit.
        await this.sessionFactory.TestApiKeyAsync(request.Provider, apiKey, model, cancellationToken);
    }

    /// <inheritdoc />
    public bool IsAdmin(int userId)
    {
        return this.userService.GetUserPermissions(userId).CanManageUsers;
    }

    private static bool IsLimited(AiSettings settings, bool isAdmin)
    {
        return settings.ConnectionMode == AiConnectionMode.ApiKey && settings.DailyMessageLimit > 0 && !isAdmin;
    }

    /// <inheritdoc />
    public string ComposeMessage(AiChatRequest request)
    {
        var message = request.Message.Trim();
        var context = new List<string>();

        // Now-playing is added only when its track still resolves. A stale id contributes nothing,
        // and its up-next list is skipped along with it.
        if (request.NowPlaying is { } nowPlaying && this.TrackLabel(nowPlaying.TrackId) is { } current)
        {
            var position = nowPlaying.PositionSeconds is { } seconds ? " at " + FormatTime(seconds) : string.Empty;

            // Only the queue's head is resolved, and only to a label: forwarding the model a track
            // it can name keeps it from guessing one, and the tool returns Ids it can act on.
            var upNext = nowPlaying.UpNextTrackIds
                .Take(MaxUpNextInContext)
                .Select(id => this.TrackLabel(id) is { } label ? $"track id {id}, {label}" : null)
                .OfType<string>()
                .ToList();

            context.Add(
                $"now playing in my player: track id {nowPlaying.TrackId}, {current}{position}" +
                (upNext.Count > 0 ? "; up next: " + string.Join("; ", upNext) : string.Empty) + ".");
        }

        if (request.ActiveView is { TrackIds: { Count: > 0 } trackIds } activeView)
        {
            var selection = activeView.SelectedTrackIds.Count > 0
                ? $", {activeView.SelectedTrackIds.Count} selected"
                : string.Empty;

            // Unlike now-playing this sends no track names: the view can hold hundreds of tracks,
            // and every one of them is already an Id the model reads with get_active_view.
            context.Add($"I'm viewing {activeView.Path} with {activeView.TrackIds.Count} tracks{selection}; use get_active_view for \"these tracks\".");
        }

        // Each context entry becomes its own bracketed line, and a blank line separates the
        // context from the user's text. With no context, the trimmed message is sent unchanged.
        return context.Count == 0
            ? message
            : string.Concat(context.Select(c => "[Context: " + c + "]\n")) + "\n" + message;
    }

    private string TrackLabel(int trackId)
    {
        // The cheap existence check comes first so that Get is called only for tracks known to
        // exist.
        if (this.trackService.GetSimple(trackId) is null)
        {
            return null;
        }

        var track = this.trackService.Get(trackId);
        return $"\"{track.Artist} - {track.Name}\"";
    }

    private static string FormatTime(double seconds)
    {
        // Negative positions clamp to 0:00. The format shows minutes and seconds only, so 3725
        // seconds renders as 2:05 because the hour is dropped.
        return TimeSpan.FromSeconds(Math.Max(0, seconds)).ToString(@"m\:ss");
    }

    private AiNotReadyReason? GetNotReadyReason(AiSettings settings, bool isAdmin)
    {
        try
        {
            // The premium check runs first, so an unlicensed server reports NotPremium regardless
            // of the other settings.
            this.premiumVersionValidator.ThrowIfNotPremium();
        }
        catch (PremiumRequiredException)
        {
            return AiNotReadyReason.NotPremium;
        }

        if (settings.ConnectionMode == AiConnectionMode.LocalCli)
        {
            if (!isAdmin)
            {
                return AiNotReadyReason.AdminOnly;
            }

            // CLI mode is restricted to admins and needs the binary on the host. API mode needs a
            // stored key for the selected provider instead.
            if (this.sessionFactory.LocateCli(settings.Provider) == null)
            {
                return AiNotReadyReason.CliNotFound;
            }
        }
        else if (!settings.ProtectedApiKeys.ContainsKey(settings.Provider))
        {
            return AiNotReadyReason.MissingApiKey;
        }

        return this.mcpEndpoint.Endpoint == null ? AiNotReadyReason.McpUnavailable : null;
    }

    private AiSessionOptions CreateOptions(AiSettings settings, AiConversation conversation, string resumeState)
    {
        // These checks repeat the readiness gate because settings can change between the gate and
        // the creation of the session.
        var apiKey = settings.ConnectionMode == AiConnectionMode.ApiKey ? this.settingsStore.GetApiKey(settings.Provider) : null;

        // CLI providers carry their own authentication, so usability is decided by looking for
        // the executable rather than by reading its session.
        if (settings.ConnectionMode == AiConnectionMode.ApiKey && string.IsNullOrEmpty(apiKey))
        {
            throw new AiAssistantNotReadyException(AiNotReadyReason.MissingApiKey);
        }

        var endpoint = this.mcpEndpoint.Endpoint ?? throw new AiAssistantNotReadyException(AiNotReadyReason.McpUnavailable);

        return new AiSessionOptions
        {
            Provider = settings.Provider,
            ConnectionMode = settings.ConnectionMode,
            Model = ResolveModel(settings.Provider, settings.ConnectionMode, settings.Model),
            ApiKey = apiKey,
            McpEndpoint = endpoint,
            McpToken = conversation.McpToken,
            SystemPrompt = SystemPrompt,
            CliWorkingDirectory = this.paths.CliWorkingDirectory,
            ResumeState = resumeState,
        };
    }

    /// <summary>
    /// The model a conversation uses: the user's choice, or the provider's default when none is chosen.
    /// </summary>
    private static string ResolveModel(AiProvider provider, AiConnectionMode mode, string model)
    {
        if (string.IsNullOrWhiteSpace(model))
        {
            // The CLI connection mode defers its default to the CLI's configured model.
            return mode == AiConnectionMode.ApiKey ? AiModels.Default(provider) : string.Empty;
        }

        // Whitespace is trimmed so that a padded name selects the same model.
        return model.Trim();
    }
}
