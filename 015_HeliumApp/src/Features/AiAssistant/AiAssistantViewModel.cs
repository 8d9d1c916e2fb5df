/*
 * Runs one chat turn at a time against a session obtained from IAiChatService. SendAsync adds the
 * user item, starts or resumes a session when there is none, and streams its events into Messages
 * through ReplyWriter. Its finally block then closes the reply, fails any tools left running and
 * saves the conversation. _session and _conversation carry over between turns until ResetAsync
 * drops them, which happens on new chat, on opening a conversation or on deleting the open one;
 * these actions are ignored while IsBusy. After every save, every delete and every failed load,
 * the Conversations list is reloaded from the service.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.Ai;
using Helium.App.Infrastructure.Commands;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.Features.AiAssistant;

/// <summary>
/// Backs the AI assistant pane. The CLI session and the MCP connection live in the business layer
/// and are reached only through <see cref="IAiChatService"/>.
/// </summary>
public sealed class AiAssistantViewModel : ViewModelBase
{
    /// <summary>
    /// Minimum time between markdown refreshes in ReplyWriter, which limits re-rendering while text
    /// is streaming.
    /// </summary>
    private static readonly TimeSpan RenderInterval = TimeSpan.FromMilliseconds(100);

    private readonly IAiChatService _chatService;
    private readonly Func<string, string> _translate;

    private IAiChatSession _session;
    private AiConversationRecord _conversation;
    /// <summary>
    /// True only while the current session was resumed over an API-key connection. The retry catch
    /// in SendAsync reads it, and finally clears it after every turn.
    /// </summary>
    private bool _canRetryWithoutContext;
    /// <summary>
    /// Lets Stop cancel the running turn. It is non-null only while SendAsync is in progress.
    /// </summary>
    private CancellationTokenSource _turnCts;
    private bool _isBusy;
    private string _inputText = string.Empty;

    public AiAssistantViewModel(IAiChatService chatService, bool isPremium, Action showUpgradeDialog, Func<string, string> translate)
    {
        _chatService = chatService;
        _translate = translate;
        IsPremium = isPremium;

        // The derived HasMessages and HasConversations have no setters, so collection changes are
        // forwarded as property notifications for bindings.
        Messages.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasMessages));
        Conversations.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasConversations));

        SendCommand = new RelayCommand(async _ => await SendAsync(), () => CanSend);
        StopCommand = new RelayCommand(_ => Stop(), () => IsBusy);
        NewChatCommand = new RelayCommand(async _ => await NewChatAsync(), () => !IsBusy && HasMessages);
        UpgradeCommand = new RelayCommand(_ => showUpgradeDialog());
        OpenConversationCommand = new RelayCommand(async p =>
        {
            if (p is AiConversationSummary summary)
            {
                await OpenConversationAsync(summary.Id);
            }
        }, () => !IsBusy);
        DeleteConversationCommand = new RelayCommand(async p =>
        {
            if (p is AiConversationSummary summary)
            {
                await DeleteConversationAsync(summary.Id);
            }
        }, () => !IsBusy);

        // Non-premium instances never load the conversation list.
        if (isPremium)
        {
            RefreshConversations();
        }
    }

    public ObservableCollection<AiChatItem> Messages { get; } = new();

    public ObservableCollection<AiConversationSummary> Conversations { get; } = new();

    public bool IsPremium { get; }

    public bool HasMessages => Messages.Count > 0;

    public bool HasConversations => Conversations.Count > 0;

    /// <summary>
    /// SendAsync checks this again itself, so a direct call with blank input or during a turn does
    /// nothing.
    /// </summary>
    public bool CanSend => IsPremium && !IsBusy && !string.IsNullOrWhiteSpace(InputText);

    public RelayCommand SendCommand { get; }

    public RelayCommand StopCommand { get; }

    public RelayCommand NewChatCommand { get; }

    public RelayCommand UpgradeCommand { get; }

    public RelayCommand OpenConversationCommand { get; }

    public RelayCommand DeleteConversationCommand { get; }

    public string InputText
    {
        get => _inputText;
        set
        {
            _inputText = value;
            OnPropertyChanged(nameof(InputText));
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public async Task SendAsync()
    {
        if (!CanSend)
        {
            return;
        }

        // The input is trimmed and cleared before any await, so the box empties at once; "  hi "
        // is sent as "hi".
        var text = InputText.Trim();
        InputText = string.Empty;

        Messages.Add(new AiUserChatItem(text));
        IsBusy = true;

        // The using disposes the source when the method exits, after finally has already cleared
        // _turnCts.
        using var cts = new CancellationTokenSource();
        _turnCts = cts;

        var reply = new ReplyWriter(Messages);

        try
        {
            // A session is created only on the first turn after a reset, and later turns reuse it.
            // Passing _conversation lets a loaded record be resumed.
            _session ??= await StartSessionAsync(_conversation, text, cts.Token);

            // received limits the retry to failures that came before any event, so a partial reply
            // is never streamed twice.
            var received = false;

            try
            {
                await foreach (var chatEvent in _session.SendAsync(text, cts.Token))
                {
                    received = true;
                    Handle(chatEvent, reply);
                }
            }
            catch (AiProviderException) when (_canRetryWithoutContext && !received)
            {
                // The resumed context was rejected before anything arrived; start over without it.
                await _session.DisposeAsync();
                // Clearing before the restart means that if the new start throws, the next turn
                // starts again instead of reusing the disposed session.
                _session = null;
                _session = await StartSessionAsync(null, text, cts.Token);
                AddError(_translate("AiAssistantContextNotRestored"));

                // Only the first loop is covered by the retry filter. Exceptions thrown here go to
                // the outer catch clauses below.
                await foreach (var chatEvent in _session.SendAsync(text, cts.Token))
                {
                    Handle(chatEvent, reply);
                }
            }
        }
        catch (OperationCanceledException) when (cts.IsCancellationRequested)
        {
            // The filter limits this message to cancellation triggered by Stop. Any other
            // OperationCanceledException propagates, after finally has run.
            AddError(_translate("AiAssistantStopped"));
        }
        catch (AiAssistantNotReadyException ex)
        {
            AddError(_translate(ex.Reason == AiNotReadyReason.MissingApiKey
                ? "AiAssistantMissingApiKey"
                : "AiAssistantMcpUnavailable"));
        }
        catch (AiProviderException ex)
        {
            AddError(string.Format(_translate("AiAssistantRequestFailed"), ex.Message));
        }
        catch (HttpRequestException)
        {
            AddError(_translate("AiAssistantMcpUnavailable"));
        }
        catch (AiMcpConnectionException)
        {
            AddError(_translate("AiAssistantMcpUnavailable"));
        }
        catch (AiCliNotFoundException ex)
        {
            // Only the exact name "Codex" gets its own message; every other CLI name gets the
            // generic one.
            AddError(_translate(ex.CliName == "Codex"
                ? "AiAssistantCodexNotFound"
                : "AiAssistantCliNotFound"));
        }
        finally
        {
            // The reply is completed first so its last buffered text is rendered before saving.
            // Tools still Running at this point are stored as failed, not left as running.
            reply.Complete();
            MarkRunningToolsFailed();

            _canRetryWithoutContext = false;
            _turnCts = null;
            // Errors are saved too. Nothing is stored when no conversation exists, for example
            // when the very first session start threw.
            SaveConversation();
            // IsBusy is cleared last, so the busy-gated commands stay disabled until saving
            // finishes.
            IsBusy = false;
        }
    }

    public void Stop()
    {
        // Does nothing outside a turn, because _turnCts is null then.
        _turnCts?.Cancel();
    }

    public async Task NewChatAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await ResetAsync();
    }

    public async Task OpenConversationAsync(Guid id)
    {
        if (IsBusy)
        {
            return;
        }

        var conversation = _chatService.LoadConversation(id);
        // The record is no longer in storage; reloading the list removes the stale entry.
        if (conversation is null)
        {
            RefreshConversations();
            return;
        }

        // The reset comes before the assignment because ResetAsync clears _conversation. _session
        // stays null, so the next send resumes from this record.
        await ResetAsync();
        _conversation = conversation;

        foreach (var entry in conversation.Transcript)
        {
            Messages.Add(ToChatItem(entry));
        }
    }

    public async Task DeleteConversationAsync(Guid id)
    {
        if (IsBusy)
        {
            return;
        }

        _chatService.DeleteConversation(id);

        // Only deleting the displayed conversation clears the chat; deleting any other one leaves
        // it untouched.
        if (_conversation?.Id == id)
        {
            await ResetAsync();
        }

        RefreshConversations();
    }

    private async Task<IAiChatSession> StartSessionAsync(AiConversationRecord resumeFrom, string firstMessage, CancellationToken cancellationToken)
    {
        var start = await _chatService.StartSessionAsync(resumeFrom, cancellationToken);

        // Warns when a stored resume state could not be applied; the turn then continues in a
        // fresh context.
        if (resumeFrom?.ResumeState != null && !start.Resumed)
        {
            AddError(_translate("AiAssistantContextNotRestored"));
        }

        _canRetryWithoutContext = start.Resumed && start.ConnectionMode == AiConnectionMode.ApiKey;

        var now = DateTimeOffset.UtcNow;
        // A loaded conversation keeps its record, including id, title and transcript. Otherwise a
        // new record is created and titled from the first message.
        var conversation = _conversation ?? new AiConversationRecord
        {
            Id = Guid.NewGuid(),
            Title = AiConversationRecord.TitleFrom(firstMessage),
            CreatedUtc = now,
            UpdatedUtc = now,
            Provider = start.Provider,
            ConnectionMode = start.ConnectionMode,
        };

        // Provider and connection mode are overwritten on every start, so a resumed record
        // reflects the connection actually in use.
        _conversation = conversation with { Provider = start.Provider, ConnectionMode = start.ConnectionMode };

        return start.Session;
    }

    private void Handle(AiChatEvent chatEvent, ReplyWriter reply)
    {
        switch (chatEvent)
        {
            case AiTextDelta td:
                reply.Append(td.Text);
                break;

            // Completing the reply before adding the tool item means text arriving after the tool
            // call starts a new assistant item below it.
            case AiToolCallStarted ts:
                reply.Complete();
                Messages.Add(new AiToolChatItem(ts.CallId, ts.ToolName));
                break;

            case AiToolCallCompleted tc:
            {
                // Picks the most recent tool item with that call id. Items rebuilt from a
                // transcript have an empty CallId, and unmatched completions are ignored.
                var tool = Messages.OfType<AiToolChatItem>().LastOrDefault(t => t.CallId == tc.CallId);
                if (tool != null)
                {
                    tool.State = tc.Succeeded ? AiToolState.Succeeded : AiToolState.Failed;
                }
                break;
            }
        }
    }

    private async Task ResetAsync()
    {
        if (_session != null)
        {
            await _session.DisposeAsync();
            _session = null;
        }

        _conversation = null;
        Messages.Clear();
    }

    private void SaveConversation()
    {
        if (_conversation is null)
        {
            return;
        }

        // The resume state is taken from the live session if one exists and otherwise keeps the
        // stored value. The transcript is rebuilt from every message on each save.
        _conversation = _conversation with
        {
            UpdatedUtc = DateTimeOffset.UtcNow,
            ResumeState = _session != null ? _session.ResumeState : _conversation.ResumeState,
            Transcript = [.. Messages.Select(ToTranscriptEntry)],
        };

        _chatService.SaveConversation(_conversation);
        RefreshConversations();
    }

    private void RefreshConversations()
    {
        // The list is cleared and refilled rather than merged, so it matches the service after
        // each call.
        Conversations.Clear();

        foreach (var summary in _chatService.ListConversations())
        {
            Conversations.Add(summary);
        }
    }

    private static AiTranscriptEntry ToTranscriptEntry(AiChatItem item)
    {
        // Tool entries keep only the tool name and a success flag, so call ids are lost. Any
        // unknown item type throws.
        return item switch
        {
            AiUserChatItem user => new AiTranscriptEntry(AiTranscriptRole.User, user.Text, null, null),
            AiAssistantChatItem assistant => new AiTranscriptEntry(AiTranscriptRole.Assistant, assistant.Markdown, null, null),
            AiToolChatItem tool => new AiTranscriptEntry(AiTranscriptRole.Tool, tool.ToolName, tool.State == AiToolState.Succeeded, null),
            AiErrorChatItem error => new AiTranscriptEntry(AiTranscriptRole.Error, error.Text, null, null),
            _ => throw new ArgumentOutOfRangeException(nameof(item), item.GetType().Name, null),
        };
    }

    private static AiChatItem ToChatItem(AiTranscriptEntry entry)
    {
        // Tools restore as Succeeded only when the flag is true; false or null becomes Failed,
        // never Running. Every unlisted role becomes an error item.
        return entry.Role switch
        {
            AiTranscriptRole.User => new AiUserChatItem(entry.Text),
            AiTranscriptRole.Assistant => new AiAssistantChatItem(entry.Text),
            AiTranscriptRole.Tool => new AiToolChatItem(string.Empty, entry.Text, entry.Succeeded == true ? AiToolState.Succeeded : AiToolState.Failed),
            _ => new AiErrorChatItem(entry.Text),
        };
    }

    private void AddError(string text)
    {
        Messages.Add(new AiErrorChatItem(text));
    }

    private void MarkRunningToolsFailed()
    {
        foreach (var tool in Messages.OfType<AiToolChatItem>().Where(t => t.State == AiToolState.Running))
        {
            tool.State = AiToolState.Failed;
        }
    }

    /// <summary>
    /// Collects streamed text into one assistant item and refreshes its markdown at most every
    /// <see cref="RenderInterval"/>.
    /// </summary>
    private sealed class ReplyWriter
    {
        private readonly ObservableCollection<AiChatItem> _messages;
        private readonly StringBuilder _buffer;
        /// <summary>
        /// The assistant item currently receiving text. It is created by the first Append and is
        /// null between replies.
        /// </summary>
        private AiAssistantChatItem _item;
        private long _lastRender;

        public ReplyWriter(ObservableCollection<AiChatItem> messages)
        {
            _messages = messages;
            _buffer = new StringBuilder();
        }

        public void Append(string text)
        {
            if (_item == null)
            {
                _item = new AiAssistantChatItem();
                _messages.Add(_item);
            }

            _buffer.Append(text);

            // With a render at 0 ms and deltas every 30 ms, the deltas at 30, 60 and 90 ms are
            // only buffered; the one at 120 ms renders all the text received so far.
            if (TimeProvider.System.GetElapsedTime(_lastRender) >= RenderInterval)
            {
                Render(_item);
            }
        }

        public void Complete()
        {
            if (_item == null)
            {
                return;
            }

            // This final render flushes any text buffered since the last throttled render.
            Render(_item);
            _item.IsStreaming = false;
            // The reset makes the next Append create a new item and start from an empty buffer.
            _item = null;
            _buffer.Clear();
        }

        private void Render(AiAssistantChatItem item)
        {
            item.Markdown = _buffer.ToString();
            _lastRender = TimeProvider.System.GetTimestamp();
        }
    }
}
