/*
 * Handshake outcome codes with fixed numeric values 0, 1 and 2.
 */
namespace Streamer.Api.Controllers.Api.v4
{
    public enum HandshakeResultCodes
    {
        Ok = 0,
        Error = 1,
        Premium = 2,
    }
}
