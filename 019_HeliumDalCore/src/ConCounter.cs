/*
 * Holds a single static connection count that any caller can read or overwrite.
 */
namespace Helium.Dal.Core;

public static class ConCounter
{
    static int _connectionCount=0;

    public static int ConnectionCount { get => _connectionCount; set => _connectionCount = value; }
}
