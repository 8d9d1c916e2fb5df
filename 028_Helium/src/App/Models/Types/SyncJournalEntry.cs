namespace Helium.App.Models.Types
{
    /// <summary>
    /// One change recorded in tblSyncJournal: which entity, its id and the kind of change.
    /// </summary>
    public class SyncJournalEntry
    {
        public int Id { get; set; }
        public string EntityType { get; set; }
        public int EntityId { get; set; }
        public string ChangeType { get; set; }
    }
}
