/*
 * Contract for a disposable connection wrapper that exposes its database type, the underlying
 * IDbConnection and its settings, and can reconnect.
 */
using Helium.Abstractions.Types;
using System;
using System.Data;


namespace Helium.Abstractions.Interfaces
{
    public interface IConnection : IDisposable
    {
        DatabaseTypes DatabaseType { get; set; }
        IDbConnection DatabaseConnection { get; set; }
        IConnectionData ConnectionData { get; }
        void Reconnect();
    }
}
