/*
 * Rule action values as COM integers; MAX sits one past ALLOW.
 */
namespace Lornevik.Networking.Core.Interop;

public enum NET_FW_ACTION_
{
    NET_FW_ACTION_BLOCK = 0,
    NET_FW_ACTION_ALLOW = 1,
    NET_FW_ACTION_MAX = 2,
}
