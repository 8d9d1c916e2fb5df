/*
 * Outcome values for the v5 handshake: Ok, Error and Premium.
 */
namespace Helium.Api.Common.Controllers.v5;

public enum HandshakeResultCodes
{
    Ok,
    Error,
    Premium
}
