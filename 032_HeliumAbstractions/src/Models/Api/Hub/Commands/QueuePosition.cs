/*
 * Says whether a queued item goes next or at the end.
 */
namespace Helium.Abstractions.Models.Api.Hub.Commands;

public enum QueuePosition {
    Next,
    Last
}
