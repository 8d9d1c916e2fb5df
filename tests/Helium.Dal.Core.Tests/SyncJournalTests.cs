/*
 * Drops tblSyncJournal from a new SQLite library so that it matches an older library, then runs
 * the ensure step twice. It then inserts a row with the helper's own insert SQL to prove that the
 * recreated table has the columns it needs.
 */
using Helium.Abstractions.Types;
using Helium.Dal.Core.Helpers;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Libraries made before the sync journal existed get tblSyncJournal when it is first needed.
    /// </summary>
    public class SyncJournalTests
    {
        [Fact]
        public void EnsureSyncJournalTable_CreatesTheMissingTableOnce()
        {
            using var db = TestDatabase.Sqlite();
            db.Create();
            var repository = db.Repository();
            repository.ExecNonQueryUsingNewConnection("DROP TABLE tblSyncJournal");
            var helper = new CreateDatabaseHelper(new DatabaseHelpers(db.ConnectionData));

            // On the second pass the table already exists, and the ensure step must still run
            // without error.
            for (var i = 0; i < 2; i++)
            {
                // The helper gets its catalog check and its statement runner as delegates, so it
                // needs no repository type of its own.
                SyncJournalHelper.EnsureSyncJournalTable(DatabaseTypes.SQLite, helper,
                    sql => repository.ExecuteScalarAsInt(sql, null, -1), sql => repository.ExecNonQueryUsingNewConnection(sql));
            }

            repository.ExecNonQueryUsingNewConnection(SyncJournalHelper.GetInsertSql(), new System.Collections.Generic.List<DatabaseParameter>
            {
                new DatabaseParameter("@entitytype", SyncJournalHelper.EntityTypeTrack),
                new DatabaseParameter("@entityid", 7),
                new DatabaseParameter("@changetype", SyncJournalHelper.ChangeTypeRating),
                new DatabaseParameter("@changedatutc", System.DateTime.UtcNow),
                new DatabaseParameter("@origin", "test"),
            });
            Assert.Equal(7, repository.ExecuteScalar<int>("SELECT EntityId FROM tblSyncJournal WHERE ChangeType = 'Rating'"));
        }
    }
}
