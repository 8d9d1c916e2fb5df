/*
 * Holds the SQL text that fetches journal rows with IDs above a supplied value, in ascending
 * order.
 */
namespace Helium.App.Dal.Repositories.Sql;

public static class SyncJournalSqlRepository
{
    public static string GetChangesSince()
    {
        return
            "SELECT ID, EntityType, EntityId, ChangeType " +
            "FROM tblSyncJournal " +
            "WHERE ID > @lastseenid " +
            "ORDER BY ID";
    }
}
