/*
 * Runs one message through a conversation's chat session and streams the results as AiStreamEvent
 * values. SendAsync announces the conversation, puts queued notes in front of the prompt, and then
 * reads provider events one at a time. It mixes in client events queued on the conversation, turns
 * known exceptions into one error event, and records everything in a transcript. If the provider
 * fails before anything has streamed, a fallback factory may supply a new session once. On exit
 * the transcript is appended to the saved record, and disposing the turn releases TurnLock.
 */
using System.Runtime.CompilerServices;
using Helium.Abstractions.Interfaces;
using Helium.Ai;

namespace Helium.Api.Common.Ai;

public sealed class AiTurn : IAsyncDisposable
{
  AiConversation _conversation;
  IImLog _log;
  bool _usesLocalCli;
  AiTurnPersistence _persistence;
  /// <summary>
  /// 0 until DisposeAsync runs, then 1; the atomic swap keeps TurnLock from being released twice.
  /// </summary>
  int _disposed;

  public AiTurn(AiConversation conversation, IImLog log, bool usesLocalCli = false, AiTurnPersistence persistence = null)
  {
    _conversation = conversation;
    _log = log;
    _usesLocalCli = usesLocalCli;
    _persistence = persistence;
  }

  public Guid ConversationId => _conversation.Id;

  public void SetActiveView(AiActiveView view) => _conversation.ActiveView = view?.Capped();

  public IAsyncEnumerable<AiStreamEvent> SendAsync(string message, CancellationToken cancellationToken) => SendAsync(message, message, cancellationToken);

  public async IAsyncEnumerable<AiStreamEvent> SendAsync(
    string message,
    string userMessage,
    [EnumeratorCancellation] CancellationToken cancellationToken)
  {
    // This event is yielded before the session check, so even a closed conversation reports its
    // id; ContextLost is sent only when true and otherwise stays null.
    yield return new()
    {
      Type = "conversation",
      ConversationId = _conversation.Id,
      ContextLost = _persistence?.ContextLost == true ? true : null
    };

    IAiChatSession session = _conversation.Session
      ?? throw new ObjectDisposedException(nameof(AiConversation));
    _conversation.ClearClientEvents();
    IReadOnlyList<string> notes = _conversation.TakeNotes();
    // Example: notes "a" and "b" with message "hi" give "[Context: a]\n[Context: b]\n\nhi"; the
    // transcript records userMessage instead.
    string prompt = notes.Count == 0
      ? message
      : string.Concat(notes.Select(n => $"[Context: {n}]\n")) + "\n" + message;
    // The single allowed fallback; it is set to null after use, so a second provider failure
    // becomes an error event.
    Func<CancellationToken, Task<IAiChatSession>> startWithoutContext = _persistence?.StartWithoutContext;
    AiTranscriptRecorder transcript = new(userMessage);
    bool streamed = false;
    IAsyncEnumerator<AiChatEvent> turn = session.SendAsync(prompt, cancellationToken).GetAsyncEnumerator(cancellationToken);
    try
    {
      while (true)
      {
        AiStreamEvent pending = null;
        bool advanced = false;
        bool retry = false;
        try
        {
          advanced = await turn.MoveNextAsync();
        }
        catch (AiProviderException) when (!streamed && startWithoutContext is not null)
        {
          retry = true;
        }
        catch (AiProviderException ex)
        {
          pending = Failure(ex);
        }
        catch (AiMcpConnectionException ex)
        {
          pending = Failure(ex);
        }
        catch (AiCliNotFoundException ex)
        {
          pending = Failure(ex);
        }

        if (retry && startWithoutContext is not null)
        {
          _log.Info("[AI] Saved session could not be resumed; continuing without its context.");
          // The broken enumerator and session are disposed and Session is cleared before the
          // restart, so the conversation never keeps the failed session.
          await turn.DisposeAsync();
          await session.DisposeAsync();
          _conversation.Session = null;
          (IAiChatSession fresh, AiStreamEvent failed) = await StartAsync(startWithoutContext, cancellationToken);
          pending = failed;
          startWithoutContext = null;
          if (fresh is not null)
          {
            session = _conversation.Session = fresh;
            turn = session.SendAsync(prompt, cancellationToken).GetAsyncEnumerator(cancellationToken);
            // Tells the client again that context was lost, then loops to read from the new turn.
            yield return new()
            {
              Type = "conversation",
              ConversationId = _conversation.Id,
              ContextLost = true
            };
            continue;
          }
        }

        // Client events queued during the last step are flushed after it, ahead of any error or
        // the next provider event.
        foreach (AiStreamEvent clientEvent in _conversation.DrainClientEvents())
        {
          transcript.Record(clientEvent);
          yield return clientEvent;
        }

        if (pending is not null)
        {
          transcript.Record(pending);
          yield return pending;
          break;
        }

        if (!advanced)
        {
          break;
        }

        // From here on, a provider failure can no longer trigger the fallback.
        streamed = true;
        _conversation.Touch();
        AiStreamEvent mapped = Map(turn.Current);
        transcript.Record(mapped);
        yield return mapped;
      }
    }
    finally
    {
      // Also runs when the consumer stops early or the token cancels, so a partial transcript is
      // still saved.
      await turn.DisposeAsync();
      Save(transcript);
    }
  }

  /// <summary>
  /// Unlike the streaming loop, this also turns AiAssistantNotReadyException into an error event;
  /// other exceptions propagate.
  /// </summary>
  async Task<(IAiChatSession Session, AiStreamEvent Failure)> StartAsync(Func<CancellationToken, Task<IAiChatSession>> start, CancellationToken cancellationToken)
  {
    try
    {
      return (await start(cancellationToken), null);
    }
    catch (AiProviderException ex)
    {
      return (null, Failure(ex));
    }
    catch (AiMcpConnectionException ex)
    {
      return (null, Failure(ex));
    }
    catch (AiCliNotFoundException ex)
    {
      return (null, Failure(ex));
    }
    catch (AiAssistantNotReadyException ex)
    {
      return (null, Failure(ex));
    }
  }

  void Save(AiTranscriptRecorder transcript)
  {
    if (_persistence is null)
      return;

    DateTimeOffset now = DateTimeOffset.UtcNow;
    // On the first save, a new record takes its title from the first transcript entry and both
    // timestamps from now.
    AiConversationRecord baseline = _conversation.Saved ?? new AiConversationRecord
    {
      Id = _conversation.Id,
      Title = AiConversationRecord.TitleFrom(transcript.Entries[0].Text),
      CreatedUtc = now,
      UpdatedUtc = now,
      Provider = _persistence.Provider,
      ConnectionMode = _persistence.ConnectionMode
    };
    // Copies the baseline and appends this turn's entries after the earlier ones; ResumeState
    // keeps its old value when there is no session.
    AiConversationRecord updated = baseline with
    {
      UpdatedUtc = now,
      Provider = _persistence.Provider,
      ConnectionMode = _persistence.ConnectionMode,
      ResumeState = _conversation.Session?.ResumeState ?? baseline.ResumeState,
      Transcript = [.. baseline.Transcript, .. transcript.Entries]
    };
    _conversation.Saved = updated;
    _persistence.History.Save(_conversation.UserId, _conversation.Saved);
  }

  public ValueTask DisposeAsync()
  {
    if (Interlocked.Exchange(ref _disposed, 1) == 0)
      _conversation.TurnLock.Release();
    return ValueTask.CompletedTask;
  }

  AiStreamEvent Failure(Exception ex)
  {
    // With a local CLI, the message passes through CliAccount.Explain before it is logged and
    // sent.
    string message = _usesLocalCli ? CliAccount.Explain(ex.Message) : ex.Message;
    _log.Warning("[AI] Turn failed: " + message);
    return new AiStreamEvent
    {
      Type = "error",
      Message = message
    };
  }

  /// <summary>
  /// Any other event type throws ArgumentOutOfRangeException, which SendAsync does not catch.
  /// </summary>
  static AiStreamEvent Map(AiChatEvent chatEvent) => chatEvent switch
  {
    AiTextDelta textDelta => new AiStreamEvent
    {
      Type = "text",
      Text = textDelta.Text
    },
    AiToolCallStarted toolStarted => new AiStreamEvent
    {
      Type = "tool_started",
      CallId = toolStarted.CallId,
      Tool = toolStarted.ToolName
    },
    AiToolCallCompleted toolCompleted => new AiStreamEvent
    {
      Type = "tool_completed",
      CallId = toolCompleted.CallId,
      Tool = toolCompleted.ToolName,
      Succeeded = toolCompleted.Succeeded
    },
    AiTurnCompleted completed => new AiStreamEvent
    {
      Type = "done",
      InputTokens = completed.InputTokens,
      OutputTokens = completed.OutputTokens
    },
    _ => throw new ArgumentOutOfRangeException(nameof(chatEvent), chatEvent, null)
  };
}
