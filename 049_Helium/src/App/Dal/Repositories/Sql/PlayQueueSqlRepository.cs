/*
 * Builds the SQL text for play queue storage, one static method per statement, each switching on
 * the database type and returning string.Empty for any type it does not list. A queue is a
 * tblPlaylists row with System set to 1 for a user. Its tracks are tblEntries rows ordered by
 * Order_ID and carrying a Manual flag. The queue's Playlist_ID, read by GetPlayQueueId, is the
 * @plsid the other statements take. The insert returns no id, so the new row has to be looked up
 * afterwards.
 */
namespace Helium.App.Dal.Repositories.Sql;

using Helium.Abstractions.Types;

public static class PlayQueueSqlRepository
{
    /// <summary>
    /// Get Detail Ids in a playlst to play
    /// </summary>
    public static string GetPlaylistDetailIds(DatabaseTypes database)
    {
        // The inner join to tblDetail leaves out any entry whose Detail_ID has no tblDetail row.
        // Rows come back in queue order by Order_ID, each with its Manual value.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT tblDetail.Detail_ID, tblEntries.Manual FROM tblDetail INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID WHERE (tblEntries.Playlist_ID = @plsid) ORDER BY tblEntries.Order_ID",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets Play Queue Id
    /// </summary>
    public static string GetPlayQueueId(DatabaseTypes database)
    {
        // Only the MySQL text backtick-quotes System, so that it parses as the column name; the
        // others use it bare. A user with more than one System=1 row gets one row per such row.
        return database switch
        {
            DatabaseTypes.MySQL =>
                @"SELECT Playlist_ID FROM tblPlaylists WHERE `System`=1 AND User_ID=@userid",
            DatabaseTypes.SQLServer or DatabaseTypes.PostgreSQL or DatabaseTypes.SQLite =>
                @"SELECT Playlist_ID FROM tblPlaylists WHERE System=1 AND User_ID=@userid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Inserts a Play Queue
    /// </summary>
    public static string CreatePlayQueue(DatabaseTypes database)
    {
        // System is written as the literal 1, which is the value GetPlayQueueId filters on.
        return database switch
        {
            DatabaseTypes.MySQL =>
                @"INSERT INTO tblPlaylists (Name, Comment, `System`, User_Id) VALUES (@name, @comment, 1, @userid)",
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.SQLite =>
                @"INSERT INTO tblPlaylists (Name, Comment, System, User_Id) VALUES (@name, @comment, 1, @userid)",
            _ => string.Empty
        };

    }

    /// <summary>
    /// Clears the Play Queue
    /// </summary>
    public static string ClearPlayQueue(DatabaseTypes database)
    {
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"DELETE FROM tblEntries WHERE Playlist_ID=@plsid",
            _ => string.Empty
        };

    }
    
    /// <summary>
    /// Gets Count of Play Queue Entries
    /// </summary>
    public static string GetPlayQueueCount(DatabaseTypes database)
    {
        // count(entry_id) counts only non-NULL ids, and an empty queue gives one row holding 0
        // rather than no row.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT count(entry_id) FROM tblEntries WHERE playlist_id=@plsid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Inserts a Play Queue Entry
    /// </summary>
    public static string GetInsertPlayQueueEntry(DatabaseTypes database)
    {
        // @orderid sets the entry's position for reads that sort by Order_ID, and @manual fills
        // the Manual column that GetPlaylistDetailIds returns.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"INSERT INTO tblEntries (Playlist_ID, Detail_ID, Order_ID, Manual) VALUES (@plsid, @detailid, @orderid, @manual)",
            _ => string.Empty
        };
    }
    
}
