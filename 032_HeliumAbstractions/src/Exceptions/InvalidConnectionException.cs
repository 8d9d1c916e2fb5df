/*
 * An exception type that only carries a message, passed straight to Exception.
 */
using System;

namespace Helium.Abstractions.Exceptions
{
    public class InvalidConnectionException : Exception
    {
        public InvalidConnectionException(string message)
            : base(message)
        {
        }
    }
}
