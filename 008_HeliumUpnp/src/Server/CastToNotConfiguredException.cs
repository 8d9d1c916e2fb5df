/*
 * An InvalidOperationException subtype whose only constructor takes a message and an inner
 * exception.
 */
using System;

namespace Helium.Upnp.Server
{
    public sealed class CastToNotConfiguredException : InvalidOperationException
    {
        public CastToNotConfiguredException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
