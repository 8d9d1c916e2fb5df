/*
 * Holds the entry types that the assistant view model keeps in its Messages collection. Assistant
 * and tool entries raise change notifications for Markdown, IsStreaming and State because they
 * change while a turn runs. User and error entries are fixed once constructed.
 */
using Telerik.Windows.Controls;

namespace Helium.App.Features.AiAssistant;

/// <summary>One entry of the assistant transcript.</summary>
public abstract class AiChatItem : ViewModelBase
{
    protected AiChatItem()
    {
    }
}

public sealed class AiUserChatItem : AiChatItem
{
    public AiUserChatItem(string text)
    {
        Text = text;
    }

    public string Text { get; }
}

public sealed class AiAssistantChatItem : AiChatItem
{
    private string _markdown = string.Empty;
    /// <summary>
    /// Items made with the empty constructor start out streaming. The markdown constructor, used
    /// when rebuilding from a saved transcript, creates them already finished.
    /// </summary>
    private bool _isStreaming = true;

    public AiAssistantChatItem()
    {
    }

    public AiAssistantChatItem(string markdown)
    {
        _markdown = markdown;
        _isStreaming = false;
    }

    public string Markdown
    {
        get => _markdown;
        set
        {
            _markdown = value;
            OnPropertyChanged(nameof(Markdown));
        }
    }

    public bool IsStreaming
    {
        get => _isStreaming;
        set
        {
            _isStreaming = value;
            OnPropertyChanged(nameof(IsStreaming));
        }
    }
}

public sealed class AiToolChatItem : AiChatItem
{
    private AiToolState _state;

    /// <summary>
    /// State defaults to Running for live tool calls; rebuilt items pass their final state instead.
    /// </summary>
    public AiToolChatItem(string callId, string toolName, AiToolState state = AiToolState.Running)
    {
        _state = state;
        CallId = callId;
        ToolName = toolName;
    }

    public string CallId { get; }

    public string ToolName { get; }

    public AiToolState State
    {
        get => _state;
        set
        {
            _state = value;
            OnPropertyChanged(nameof(State));
        }
    }
}

public sealed class AiErrorChatItem : AiChatItem
{
    public AiErrorChatItem(string text)
    {
        Text = text;
    }

    public string Text { get; }
}
