/*
 * Scope values counted from zero; MAX sits one past CUSTOM.
 */
namespace Lornevik.Networking.Core.Interop;

public enum NET_FW_SCOPE_
{
    NET_FW_SCOPE_ALL = 0,
    NET_FW_SCOPE_LOCAL_SUBNET = 1,
    NET_FW_SCOPE_CUSTOM = 2,
    NET_FW_SCOPE_MAX = 3,
}
