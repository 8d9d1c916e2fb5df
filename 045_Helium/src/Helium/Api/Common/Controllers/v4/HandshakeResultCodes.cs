/*
 * Outcome values for the v4 handshake: Ok, Error and Premium.
 */
namespace Helium.Api.Common.Controllers.v4;

public enum HandshakeResultCodes
{
    Ok,
    Error,
    Premium
}
