/*
 * Exposes the assistant over HTTP for the calling user. Every action identifies the caller through
 * heliumUser.Id and delegates to the chat service or the tag-proposal service. Chat validates the
 * message, starts a turn, records the active view and composes the prompt, then hands them to an
 * event-stream result that writes the reply; its failures are mapped to status codes right here.
 * History endpoints require premium, settings endpoints require an admin, and saving or testing
 * settings also requires premium.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Common.Ai;
using Helium.Api.Models;
using Helium.Api.Models.Interfaces.Services;
using Helium.Ai;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Streamer.Models.Api;

namespace Helium.Api.Common.Controllers.v5;

/// <summary>
/// Exposes the built-in music chat assistant: status, chat streaming and conversation history.
/// </summary>
[Route("api/v5/ai")]
public class AiController(
    IAiChatService chatService,
    IAiTagProposalService proposalService,
    IPremiumVersionValidator premiumVersionValidator,
    IHeliumUser heliumUser,
    IImLog logger)
    : Base.ApiV5ControllerBase(logger)
{
    /// <summary>
    /// Upper bound for the raw user message, checked before any composing or context is added.
    /// </summary>
    private const int MaxMessageLength = 8000;

    /// <summary>
    /// Reports whether the assistant can be used, admin status and usage.
    /// </summary>
    [HttpGet]
    [Route("status")]
    public IActionResult Status()
    {
        return ExecuteAction(() => Ok(chatService.GetStatus(heliumUser.Id)));
    }

    /// <summary>
    /// Sends a chat message and streams the reply.
    /// </summary>
    [HttpPost]
    [Route("chat")]
    public async Task<IActionResult> Chat([FromBody] AiChatRequest request)
    {
        // Null, empty or whitespace-only text fails the first test. Length is measured before
        // trimming, so 7999 letters plus two trailing spaces is 8001 characters and is rejected.
        if (string.IsNullOrWhiteSpace(request.Message) || request.Message.Length > MaxMessageLength)
        {
            return BadRequest($"Message must be 1-{MaxMessageLength} characters.");
        }

        // Each expected failure gets its own status code here; any other exception is not caught
        // and leaves the action.
        try
        {
            // The request-aborted token is passed on, so a client disconnect can cancel the turn.
            // A conversation that already has a reply running surfaces as
            // AiConversationBusyException.
            AiTurn turn = await chatService.BeginTurnAsync(heliumUser.Id, request.ConversationId, HttpContext.RequestAborted);
            // The active view is attached to the turn before the message is composed and streamed.
            turn.SetActiveView(request.ActiveView);
            string composed = chatService.ComposeMessage(request);
            // The composed text and the trimmed original message are passed separately, so they
            // can differ.
            return new AiEventStreamResult(turn, composed, request.Message.Trim());
        }
        catch (AiAssistantNotReadyException ex)
        {
            return NotReady(ex.Reason);
        }
        catch (AiCliNotFoundException)
        {
            // A missing CLI is reported like any other not-ready state, through the CliNotFound
            // reason.
            return NotReady(AiNotReadyReason.CliNotFound);
        }
        catch (AiConversationBusyException ex)
        {
            // A busy conversation returns 409 with the exception's message.
            return Conflict(ex.Message);
        }
        catch (Helium.Api.Models.Exceptions.NotFoundException)
        {
            return NotFound();
        }
        catch (AiProviderException ex)
        {
            // Provider failures become 502 Bad Gateway carrying the exception message.
            return StatusCode(StatusCodes.Status502BadGateway, ex.Message);
        }
        catch (AiMcpConnectionException ex)
        {
            // Failures to reach the MCP endpoint are reported the same way as provider failures.
            return StatusCode(StatusCodes.Status502BadGateway, ex.Message);
        }
    }

    /// <summary>
    /// Ends a conversation.
    /// </summary>
    [HttpDelete]
    [Route("conversations/{conversationId:guid}")]
    public Task<IActionResult> EndConversation([FromRoute] Guid conversationId)
    {
        return ExecuteActionAsync(async () =>
        {
            await chatService.EndConversationAsync(heliumUser.Id, conversationId);
            return Ok();
        });
    }

    /// <summary>
    /// Lists the user's saved conversations.
    /// </summary>
    [HttpGet]
    [Route("history")]
    public IActionResult ListHistory()
    {
        return ExecuteAction(() =>
        {
            // The premium check runs inside the ExecuteAction callback, so a failure goes through
            // the same handling as the listing itself.
            premiumVersionValidator.ThrowIfNotPremium();
            return Ok(chatService.ListConversations(heliumUser.Id));
        });
    }

    /// <summary>
    /// Returns one saved conversation.
    /// </summary>
    [HttpGet]
    [Route("history/{conversationId:guid}")]
    public IActionResult GetHistory([FromRoute] Guid conversationId)
    {
        return ExecuteAction(() =>
        {
            premiumVersionValidator.ThrowIfNotPremium();
            return Ok(chatService.GetConversation(heliumUser.Id, conversationId));
        });
    }

    /// <summary>
    /// Deletes one saved conversation.
    /// </summary>
    [HttpDelete]
    [Route("history/{conversationId:guid}")]
    public Task<IActionResult> DeleteHistory([FromRoute] Guid conversationId)
    {
        return ExecuteActionAsync(async () =>
        {
            premiumVersionValidator.ThrowIfNotPremium();
            await chatService.DeleteConversationAsync(heliumUser.Id, conversationId);
            return Ok();
        });
    }

    /// <summary>
    /// Applies a proposed tag change set, modifying the library.
    /// </summary>
    [HttpPost]
    [Route("proposals/{proposalId:guid}/apply")]
    public Task<IActionResult> ApplyProposal([FromRoute] Guid proposalId)
    {
        return ExecuteActionAsync(async () =>
        {
            // The proposal is looked up for this user id, and the apply result is returned as the
            // response body.
            AiTagProposalApplyResult result = await proposalService.ApplyAsync(heliumUser.Id, proposalId);
            return Ok(result);
        });
    }

    /// <summary>
    /// Discards a proposed tag change set without modifying the library.
    /// </summary>
    [HttpDelete]
    [Route("proposals/{proposalId:guid}")]
    public IActionResult DiscardProposal([FromRoute] Guid proposalId)
    {
        return ExecuteAction(() =>
        {
            proposalService.Discard(heliumUser.Id, proposalId);
            return Ok();
        });
    }

    /// <summary>
    /// Returns the shared endpoint settings (admin only).
    /// </summary>
    [HttpGet]
    [Route("settings")]
    public IActionResult GetSettings()
    {
        return ExecuteAction(() =>
        {
            // The admin check comes first, so non-admins never get the settings.
            ThrowIfNotAdmin();
            return Ok(chatService.GetSettings());
        });
    }

    /// <summary>
    /// Saves the shared endpoint settings (admin only).
    /// </summary>
    [HttpPut]
    [Route("settings")]
    public IActionResult UpdateSettings([FromBody] AiSettingsRequest request)
    {
        return ExecuteAction(() =>
        {
            ThrowIfNotAdmin();
            // Admin is checked before premium, so a non-admin gets the admin error whatever the
            // premium state.
            premiumVersionValidator.ThrowIfNotPremium();
            chatService.UpdateSettings(request);
            // Responds with the settings read back after saving, not with the request.
            return Ok(chatService.GetSettings());
        });
    }

    /// <summary>
    /// Tests the given endpoint settings (admin only).
    /// </summary>
    [HttpPost]
    [Route("settings/test")]
    public Task<IActionResult> TestConnection([FromBody] AiSettingsRequest request)
    {
        return ExecuteActionAsync(async () =>
        {
            ThrowIfNotAdmin();
            premiumVersionValidator.ThrowIfNotPremium();
            // Expected connection failures become a 200 body with success false and the error
            // text. Any other exception is left to ExecuteActionAsync.
            try
            {
                await chatService.TestConnectionAsync(request, HttpContext.RequestAborted);
                return Ok(new { success = true });
            }
            catch (AiProviderException ex)
            {
                return Ok(new { success = false, error = ex.Message });
            }
            catch (AiCliNotFoundException ex)
            {
                return Ok(new { success = false, error = ex.Message });
            }
            catch (AiAssistantNotReadyException ex)
            {
                return Ok(new { success = false, error = ex.Message });
            }
        });
    }

    /// <summary>
    /// NotPremium gives 402 with the reason's name as a string. DailyLimitReached gives 429 with a
    /// reason object. Every other reason, such as CliNotFound, gives 409.
    /// </summary>
    private IActionResult NotReady(AiNotReadyReason reason)
    {
        return reason switch
        {
            AiNotReadyReason.NotPremium => StatusCode(StatusCodes.Status402PaymentRequired, reason.ToString()),
            AiNotReadyReason.DailyLimitReached => StatusCode(StatusCodes.Status429TooManyRequests, new { reason }),
            _ => Conflict(new { reason })
        };
    }

    private void ThrowIfNotAdmin()
    {
        if (!chatService.IsAdmin(heliumUser.Id))
        {
            // Shared by the three settings actions.
            throw new UnauthorizedAccessException("Only administrators can change assistant settings.");
        }
    }
}
