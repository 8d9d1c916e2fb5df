/*
 * Two modes; Create is 0 and the default, Open is 1.
 */
namespace Helium.App.Features.DatabaseManagement.MySql;

public enum MySqlModes
{
    Create,
    
    Open
}
