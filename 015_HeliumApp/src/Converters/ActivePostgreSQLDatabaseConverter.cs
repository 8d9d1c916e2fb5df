/*
 * Highlights the connection entry that matches the active connection, but only while the
 * application runs on PostgreSQL. The bound ConnectionData is compared with
 * ConnectionDataManager's current connection. A match returns the ActiveLibraryBrush application
 * resource; anything else returns null.
 */
using Helium.App.Dal.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Helium.Abstractions.Types;

namespace Helium.App.Converters;

public class ActivePostgreSQLDatabaseConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // For any other database type, no entry is highlighted, whatever the bound value.
        if (ServiceLocator.Instance.ConnectionData.DatabaseType != DatabaseTypes.PostgreSQL)
        {
            return null;
        }
        var currentConnectionData = (ConnectionData)value;
        if (currentConnectionData == null)
        {
            return null;
        }

        var connectionDataManager = ConnectionDataManager.Instance;
        var database = connectionDataManager.ConnectionData.Database;
        var server = connectionDataManager.ConnectionData.Server;

        // Both database and server must match, ignoring case under invariant rules, so "Music" on
        // "LOCALHOST" matches "music" on "localhost".
        if (currentConnectionData.Database.Equals(database, StringComparison.InvariantCultureIgnoreCase) && currentConnectionData.Server.Equals(server, StringComparison.InvariantCultureIgnoreCase))
        {
            return Application.Current.Resources["ActiveLibraryBrush"];
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
