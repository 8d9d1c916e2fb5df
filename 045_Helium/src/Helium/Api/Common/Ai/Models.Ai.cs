/*
 * Holds the data shapes for the AI chat: the frames streamed to the browser and the stored
 * conversation views it renders. Each stream frame is one AiStreamEvent whose Type names the frame
 * kind. The two factories build "client_action" frames, one carrying tracks and a title and one
 * carrying a tag proposal. A conversation view holds messages, and each message lists its tool
 * calls and track cards.
 */
using System;
using System.Collections.Generic;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai;

/// <summary>
/// One frame of the AI chat server-sent event stream:
/// "conversation", "text", "tool_started"/"tool_completed", "done", "error",
/// or a "client_action" the browser performs.
/// </summary>
public sealed record AiStreamEvent
{
	/// <summary>
	/// Takes one of the type constants declared below; properties that a frame kind does not use
	/// stay null.
	/// </summary>
	public required string Type { get; init; }
	public Guid? ConversationId { get; init; }
	public bool? ContextLost { get; init; }
	public string? Text { get; init; }
	public string? CallId { get; init; }
	public string? Tool { get; init; }
	public bool? Succeeded { get; init; }
	public long? InputTokens { get; init; }
	public long? OutputTokens { get; init; }
	public string? Message { get; init; } // the "error" frame

	// "client_action" frames only.
	public string? Action { get; init; }
	public string? Title { get; init; }

	// Resolved track shapes for actions that carry tracks.
	public IReadOnlyList<TrackViewModel>? Tracks { get; init; }

	// tag_proposal: the staged batch of tag changes.
	public AiTagProposalView? Proposal { get; init; }

	public const string ConversationType = "conversation";
	public const string TextType = "text";
	public const string ToolStartedType = "tool_started";
	public const string ToolCompletedType = "tool_completed";
	public const string DoneType = "done";
	public const string ErrorType = "error";
	public const string ClientActionType = "client_action";

	/// <summary>
	/// Leaves Proposal null; tracks and title are optional, so an action can be sent with neither.
	/// </summary>
	public static AiStreamEvent ClientAction(string action, IReadOnlyList<TrackViewModel>? tracks = null,
		string? title = null) =>
		new() { Type = ClientActionType, Action = action, Tracks = tracks, Title = title };

	/// <summary>
	/// Copies only the proposal's Id and Changes into the view, so nothing else on AiTagProposal
	/// reaches the browser.
	/// </summary>
	public static AiStreamEvent TagProposal(AiTagProposal proposal) =>
		new()
		{
			Type = ClientActionType,
			Action = "tag_proposal",
			Proposal = new AiTagProposalView(proposal.Id, proposal.Changes)
		};
}

/// <summary>One conversation with its messages.</summary>
public sealed record AiConversationView(
	Guid Id,
	string Title,
	DateTimeOffset UpdatedUtc,
	IReadOnlyList<AiMessageView> Messages);

public sealed record AiMessageView
{
	/// <summary>
	/// The defaults give a message the user role, empty text and empty tool and card lists, so
	/// Error is the only member left null.
	/// </summary>
	public string Role { get; init; } = UserRole;
	public string Text { get; init; } = string.Empty;

	public IReadOnlyList<AiToolView> Tools { get; init; } = System.Array.Empty<AiToolView>();
	public IReadOnlyList<AiTrackCardView> Cards { get; init; } = System.Array.Empty<AiTrackCardView>();
	public string? Error { get; init; }

	public const string UserRole = "user";
	public const string AssistantRole = "assistant";
}

public sealed record AiToolView(string Name, bool Succeeded);
public sealed record AiTrackCardView(string Title, IReadOnlyList<TrackViewModel> Tracks);

public sealed record AiTagProposalView(Guid Id, IReadOnlyList<AiTagChange> Changes);
