namespace Helium.App.Models.Types
{
    /// <summary>
    /// What the sync journal reported since the last check: whether smart playlists changed.
    /// </summary>
    public record SyncJournalChanges(bool SmartPlaylistsChanged)
    {
        public static SyncJournalChanges None { get; } = new SyncJournalChanges(false);
    }
}
