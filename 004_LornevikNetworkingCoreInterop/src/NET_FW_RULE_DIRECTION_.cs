/*
 * Direction values start at 1, so zero names no member; MAX follows OUT.
 */
namespace Lornevik.Networking.Core.Interop;

public enum NET_FW_RULE_DIRECTION_
{
    NET_FW_RULE_DIR_IN = 1,
    NET_FW_RULE_DIR_OUT = 2,
    NET_FW_RULE_DIR_MAX = 3,
}
