using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Helpers;
using Helium.Dal.Core;

namespace Helium.Business.Helpers
{
    public static class ConnectionFactory
    {
        /// <summary>
        /// Each call returns a new Connection built from the connection data held by
        /// ConnectionDataManager at that moment.
        /// </summary>
        public static IConnection CreateConnection()
        {
            var connectionData = ConnectionDataManager.Instance.ConnectionData;
            return new Connection(connectionData);
        }

        /// <summary>
        /// As CreateConnection, with the desktop's connection settings; the repositories of the newer data access
        /// take this connection.
        /// </summary>
        public static Connection CreateConnection(IConnectionProps connectionProps)
        {
            return new Connection(ConnectionDataManager.Instance.ConnectionData, connectionProps);
        }
    }
}
