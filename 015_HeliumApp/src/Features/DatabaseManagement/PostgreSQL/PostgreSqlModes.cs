/*
 * Create is value 0, hence the default, and Open is value 1.
 */
namespace Helium.App.Features.DatabaseManagement.PostgreSQL;

public enum PostgreSqlModes
{
    Create,
    
    Open
}
