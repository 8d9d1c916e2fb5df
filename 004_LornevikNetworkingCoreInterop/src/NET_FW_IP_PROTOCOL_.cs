/*
 * TCP and UDP use IANA protocol numbers; ANY, at 256, exceeds one byte.
 */
namespace Lornevik.Networking.Core.Interop;

public enum NET_FW_IP_PROTOCOL_
{
    NET_FW_IP_PROTOCOL_TCP = 6,
    NET_FW_IP_PROTOCOL_UDP = 17,
    NET_FW_IP_PROTOCOL_ANY = 256,
}
