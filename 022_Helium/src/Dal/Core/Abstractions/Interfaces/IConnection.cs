/*
 * Wraps a live database connection with its name, connection string and source data. It is
 * IDisposable, so whoever obtains one must dispose it; the inner IDbConnection and the type can be
 * swapped, and Reconnect reopens it.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System;
using System.Data;
using Helium.Abstractions.Types;

public interface IConnection : IDisposable
{
    string DatabaseName { get; }
    string ActiveConnectionString { get; }
    DatabaseTypes DatabaseType { get; set; }
    IDbConnection DatabaseConnection { get; set; }

    IConnectionData ConnectionData { get; }

    void Reconnect();
}
