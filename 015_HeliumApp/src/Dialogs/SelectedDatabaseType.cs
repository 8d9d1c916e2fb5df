/*
 * Database choices; None is 0, so an unset value reads as None.
 */
namespace Helium.App.Dialogs;

public enum SelectedDatabaseType
{
    // Initial setup
    None,
    
    SqlServer,
    
    MySql,
    
    SQLite,
    
    Postgre
}
