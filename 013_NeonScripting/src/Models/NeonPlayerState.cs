/*
 * Player states, with Undefined as the zero default value.
 */
namespace NeonScripting.Models;

public enum NeonPlayerState
{
    Undefined = 0,
    Playing = 1,
    Paused = 2,
    Stopped = 3
}
