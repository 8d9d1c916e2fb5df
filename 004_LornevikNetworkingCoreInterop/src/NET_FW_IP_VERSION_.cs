/*
 * IP version values counted from zero; MAX sits one past ANY.
 */
namespace Lornevik.Networking.Core.Interop;

public enum NET_FW_IP_VERSION_
{
    NET_FW_IP_VERSION_V4 = 0,
    NET_FW_IP_VERSION_V6 = 1,
    NET_FW_IP_VERSION_ANY = 2,
    NET_FW_IP_VERSION_MAX = 3,
}
