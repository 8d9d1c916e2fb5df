/*
 * Supplies the SQL text for playlists, smart playlists and their folders, one static method per
 * statement, each switching on the database type and returning string.Empty for any type it does
 * not list, so a caller gets empty text rather than an exception. Ordinary playlists live in
 * tblPlaylists, user ones with System=0, with tracks as tblEntries rows whose Order_ID gives their
 * position. Smart playlists live in tblSmps with a stored Definition, and the two folder trees
 * live in tblPlaylistFolders and tblSmpFolders, linked by folder_parent_id. Where the texts differ
 * per database it is in backtick-quoting System for MySQL and in the join direction of the listing
 * queries. Parameter names are fixed per statement, so callers must bind @plsid, @folderid,
 * @userid and the rest exactly as written.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;

/// <summary>
/// Playlist Sql Statements
/// </summary>
public static class PlaylistSqlRepository
{

    /// <summary>
    /// Gets List for Playlists Function 
    /// </summary>
    public static string GetPlaylists(DatabaseTypes database)
    {
        // Counts entries per playlist with count on the joined tblEntries column, which skips the
        // NULLs the outer join adds. A playlist with 3 entries gives cnt 3, and an empty one still
        // appears with cnt 0. PostgreSQL and SQLite write a LEFT JOIN from tblPlaylists; SQL
        // Server and MySQL write the mirror RIGHT JOIN from tblEntries, which keeps the same
        // playlists. System=0 leaves out play queues, and only the @userid user's playlists come
        // back.
        return database switch
        {
            DatabaseTypes.PostgreSQL => 
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND User_Id = @userid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared",

            DatabaseTypes.SQLServer => 
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND User_Id = @userid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created",

            DatabaseTypes.MySQL => 
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND User_Id = @userid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared",

            DatabaseTypes.SQLite => 
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared, tblPlaylists.created FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE system=0 AND User_Id = @userid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared",

            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets List of Shared Playlists - ignoring the users own playlists
    /// </summary>
    public static string GetSharedPlaylists(DatabaseTypes database)
    {
        // This is the same counted listing as GetPlaylists, but of shared playlists (Shared=1)
        // owned by anyone other than @userid. It returns User_Id in place of Shared so the owner
        // is known, and System=0 again excludes play queues.
        return database switch
        {
            DatabaseTypes.PostgreSQL => 
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND Shared=1 AND User_id<>@userid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id",

            DatabaseTypes.SQLServer => 
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND Shared=1 AND User_id<>@userid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created",

            DatabaseTypes.MySQL => 
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND Shared=1 AND User_id<>@userid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id",

            DatabaseTypes.SQLite => 
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id, tblPlaylists.created FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE system=0 AND Shared=1 AND User_id<>@userid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.User_Id",

            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets Playlist Folders for the playlists Function
    /// </summary>
    public static string GetPlaylistFolders(DatabaseTypes database)
    {
        // Returns all of a user's playlist folders as one flat list in no set order.
        // Folder_parent_id lets the caller rebuild the tree.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Folder_Id, Folder_Name, Folder_parent_id FROM tblPlaylistFolders WHERE User_Id=@userid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets Track Ids for Playlists handler
    /// </summary>
    public static string GetTrackIdsForPlaylist(DatabaseTypes database)
    {
        // Returns each entry's detail id and added value in playlist order. A track entered twice
        // appears twice.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT tblEntries.Detail_id, tblEntries.added FROM tblEntries WHERE(tblEntries.Playlist_id = @plsid) ORDER BY tblEntries.Order_ID ",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets Max Order Id for Playlist Function 
    /// </summary>
    public static string GetMaxOrderIdForPlaylist(DatabaseTypes database)
    {
        // MAX over no rows yields NULL, so an empty playlist gives NULL rather than 0. For
        // example, orders 1, 2 and 5 give 5.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Max(Order_ID) FROM tblEntries WHERE playlist_id=@plsid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets the count of Tracks for Playlist
    /// </summary>
    public static string GetPlaylistTrackCount(DatabaseTypes database)
    {
        // Counts the entry rows of the playlist; an empty or unknown playlist gives 0.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"select count(entry_id) FROM tblEntries WHERE playlist_id=@plsid",
            _ => string.Empty
        };

    }
    
    /// <summary>
    /// Sql to insert Tracks into Playlist
    /// </summary>
    public static string InsertPlaylistTrack(DatabaseTypes database)
    {
        // Unlike the play queue insert, this fills Added instead of Manual. @orderid is the
        // position that the ordered reads sort on.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"INSERT INTO tblEntries (Playlist_Id, Detail_Id, Order_Id, Added) VALUES (@plsid, @detailid, @orderid, @added)",
            _ => string.Empty
        };
    }

    /// <summary>
    /// SQl to create a Playlist folder
    /// </summary>
    public static string CreatePlaylistFolder(DatabaseTypes database)
    {
        // Creates a folder under @parentid for @userid. The NULL-aware folder queries below treat
        // a NULL parent as a top-level folder.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"INSERT INTO tblPlaylistFolders (Folder_name, folder_parent_id, User_id) VALUES (@name,@parentid,@userid)",
            _ => string.Empty
        };

    }
    
    /// <summary>
    /// Gets Playlists for a Playlist Folder
    /// </summary>
    public static string GetPlaylistsInFolder(DatabaseTypes database)
    {
        // Lists the user's ordinary playlists in one folder, by name; System=0 keeps play queues
        // out. Plain equality means a NULL @folderid matches no rows. The MySQL text
        // backtick-quotes system and writes the parameter as @folderId.
        return database switch
        {
            DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.PostgreSQL =>
                @"SELECT Playlist_ID, Name, Comment, Shared FROM tblPlaylists WHERE (folder_id =@folderid) AND (system=0) and (user_id=@userid) ORDER BY Name",
            DatabaseTypes.MySQL => 
                @"SELECT Playlist_ID, Name, Comment, Shared FROM tblPlaylists WHERE (folder_id =@folderId) AND (`system`=0) and (user_id=@userid) ORDER BY Name",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets an id and name for Playlists in folder
    /// </summary>
    public static string GetSmartPlaylistsInFolder(DatabaseTypes database)
    {
        // This is the smart playlist counterpart of GetPlaylistsInFolder, reading tblSmps by
        // folder and owner and sorted by name, with one text for all listed databases.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT SMP_ID, Name, Comment, Shared FROM tblSmps WHERE (folder_id =@folderid) and (user_id=@userid) ORDER BY Name",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets Child Playlist Folders of a playlist folder
    /// </summary>
    public static string GetFoldersInPlaylistFolder(DatabaseTypes database)
    {
        // Matches the children of @folderid. When @folderid is NULL, the second branch selects
        // top-level folders instead, because folder_parent_id = NULL is never true in SQL. For
        // example, 7 gives the folders whose parent is 7, and NULL gives the root folders. No user
        // filter is applied.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT folder_id, folder_name FROM tblPlaylistFolders WHERE(folder_parent_id = @folderid OR (@folderid IS NULL AND folder_parent_id IS NULL))ORDER BY folder_name",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets Child Smart Playlist Folders of a smart playlist folder
    /// </summary>
    public static string GetFoldersInSmartPlaylistFolder(DatabaseTypes database)
    {
        // Uses plain equality, so a NULL @folderid returns no rows here rather than the top-level
        // smart playlist folders.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT folder_id, folder_name FROM tblSmpFolders WHERE folder_parent_id=@folderid ORDER BY folder_name",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Deletes a playlist
    /// </summary>
    public static string DeletePlaylist(DatabaseTypes database)
    {
        // Deletes only from tblPlaylists and does not touch tblEntries. ClearPlaylist or
        // DeleteEntriesFromPlaylist delete those entries for the same @plsid.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"DELETE FROM tblPlaylists WHERE playlist_id=@plsid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Deletes a Playlist Folder
    /// </summary>
    public static string DeletePlaylistFolder(DatabaseTypes database)
    {
        // Deletes the one folder row. This text neither deletes nor moves its child folders or the
        // playlists that point at it.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"DELETE FROM tblPlaylistFolders WHERE folder_id=@folderid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Renames a folder
    /// </summary>
    public static string RenameFolder(DatabaseTypes database)
    {
        // Changes only Folder_Name; the folder keeps its id and parent.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblPlaylistFolders SET Folder_Name = @name WHERE folder_id=@folderid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets Playlist names in Folder
    /// </summary>
    public static string GetPlaylistNamesInFolder(DatabaseTypes database)
    {
        // Returns the playlist names in a folder, or at top level when @folderid is NULL, using
        // the same NULL-aware match as GetFoldersInPlaylistFolder. It filters on neither user nor
        // System, so System=1 rows count too.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Name 
                  FROM tblPlaylists 
                  WHERE (folder_id = @folderid OR (@folderid IS NULL AND folder_id IS NULL))",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Renames a Playlist
    /// </summary>
    public static string RenamePlaylist(DatabaseTypes database)
    {
        // Only Name changes; the entries, folder and flags stay as they are.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblPlaylists SET Name = @name WHERE Playlist_Id=@plsid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Removes an entry from the Playlist
    /// </summary>
    public static string RemoveFromPlaylist(DatabaseTypes database)
    {
        // Removes by position, not by track: every entry in the playlist with that Order_ID goes.
        // The remaining Order_IDs are not renumbered, so deleting 2 from 1, 2, 3 leaves 1, 3.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"DELETE FROM tblEntries WHERE playlist_id=@plsid AND order_id=@orderid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Clears a playlist
    /// </summary>
    public static string ClearPlaylist(DatabaseTypes database)
    {
        // Removes every entry of the playlist but keeps its tblPlaylists row. The text is the same
        // as DeleteEntriesFromPlaylist.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"DELETE FROM tblEntries WHERE playlist_id=@plsid",
            _ => string.Empty
        };

    }

    /// <summary>
    /// Moves a playlist to a different folder
    /// </summary>
    public static string MovePlaylist(DatabaseTypes database)
    {
        // Reassigns Folder_id. A NULL @folderid puts the playlist where the NULL-aware queries
        // such as GetPlaylistNamesInFolder read the top level.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblPlaylists SET Folder_id = @folderid WHERE playlist_id=@plsid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets the Smart Playlists
    /// </summary>
    public static string GetSmartPlaylists(DatabaseTypes database)
    {
        // Returns the user's own smart playlists plus any row whose shared is non-NULL, whatever
        // that value is, including other users' rows. No order is set.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT SMP_Id, Name, Folder_Id, shared FROM tblSmps WHERE User_Id=@userid OR shared IS NOT NULL",
            _ => string.Empty

        };
    }

    /// <summary>
    /// Gets the Smart Playlist Folders of a user
    /// </summary>
    public static string GetSmartPlaylistFolders(DatabaseTypes database)
    {
        // Returns a flat list of the user's smart playlist folders; the caller rebuilds the tree
        // from Folder_parent_id.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Folder_Id, Folder_Name, Folder_parent_id FROM tblSmpFolders WHERE User_Id=@userid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Inserts a smart playlist
    /// </summary>
    public static string CreateSmartPlaylist(DatabaseTypes database)
    {
        // Stores @data as the Definition text, which SmartPlaylistById and GetSmartPlaylistById
        // later return. No Shared value is written.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"INSERT INTO tblSmps (Name, Definition, Folder_Id, User_id) VALUES (@name, @data, @folderid, @userid)",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Updates a Smart Playlist
    /// </summary>
    public static string UpdateSmartPlaylist(DatabaseTypes database)
    {
        // Replaces only Definition. The id is bound as @plsid even though the column is smp_id.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblSmps SET Definition = @data WHERE smp_id=@plsid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets the definition of a smart playlist
    /// </summary>
    public static string SmartPlaylistById(DatabaseTypes database)
    {
        // The text is the same as GetSmartPlaylistById and returns only the stored Definition for
        // @plsid.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Definition FROM tblSmps WHERE Smp_id=@plsid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets the names of folders in a smart playlist folder
    /// </summary>
    public static string SmartPlaylistFolderNamesInFolder(DatabaseTypes database)
    {
        // Returns the names of smart playlist folders under @folderid, or the top-level ones when
        // it is NULL, by the same NULL-aware match as GetFoldersInPlaylistFolder. No user filter
        // is applied.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT folder_name FROM tblSmpFolders 
              WHERE(folder_parent_id = @folderid OR (@folderid IS NULL AND folder_parent_id IS NULL))",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Creates a Smart Playlist folder
    /// </summary>
    public static string CreateSmartPlaylistFolder(DatabaseTypes database)
    {
        // This mirrors CreatePlaylistFolder for tblSmpFolders, with the same @name, @parentid and
        // @userid parameters.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"INSERT INTO tblSmpFolders (Folder_name, folder_parent_id, User_id) VALUES (@name,@parentid,@userid)",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Deletes a smart playlist
    /// </summary>
    public static string DeleteSmartPlaylist(DatabaseTypes database)
    {
        // Deletes the tblSmps row by smp_id, bound as @plsid.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"DELETE FROM tblSmps WHERE smp_id=@plsid",
            _ => string.Empty
        };

    }

    /// <summary>
    /// Deletes a smart playlist folder
    /// </summary>
    public static string DeleteSmartPlaylistFolder(DatabaseTypes database)
    {
        // The folder id is bound as @plsid here, not @folderid as in the other folder statements.
        // This text does not touch child folders or the smart playlists in the folder.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"DELETE FROM tblSmpFolders WHERE folder_id=@plsid",
            _ => string.Empty
        };

    }

    /// <summary>
    /// Renames a smart playlist folder
    /// </summary>
    public static string RenameSmartPlaylistFolder(DatabaseTypes database)
    {
        // Changes only Folder_Name of the smart playlist folder.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblSmpFolders SET Folder_Name = @name WHERE folder_id=@folderid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets names of Smart Playlists in Folder
    /// </summary>
    public static string GetSmartPlaylistNamesInFolder(DatabaseTypes database)
    {
        // Returns the smart playlist names in a folder, or at top level for a NULL @folderid, by
        // the NULL-aware match. No user filter is applied.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT name FROM tblSmps 
                  WHERE(folder_id = @folderid OR (@folderid IS NULL AND folder_id IS NULL))",
            _ => string.Empty
        };

    }

    /// <summary>
    /// Renames a Smart Playlist
    /// </summary>
    public static string RenameSmartPlaylist(DatabaseTypes database)
    {
        // Only Name changes, keyed by smp_Id bound as @plsid.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblSmps SET Name = @name WHERE smp_Id=@plsid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets Definition for a smart playlist
    /// </summary>
    public static string GetSmartPlaylistById(DatabaseTypes database)
    {
        // The text is the same as SmartPlaylistById: it gives the Definition for @plsid, or no row
        // for an unknown id.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Definition FROM tblSmps WHERE Smp_id=@plsid",
            _ => string.Empty
        };

    }
    
    /// <summary>
    /// Gets Smart Playlist Name by Id
    /// </summary>
    public static string GetSmartPlaylistNameById(DatabaseTypes database)
    {
        // Returns only the Name of the smart playlist @plsid.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Name FROM tblSmps WHERE smp_id=@plsid",
            _ => string.Empty
        };

    }
    
    /// <summary>
    /// Moves a smart playlist to a different folder
    /// </summary>
    public static string MoveSmartPlaylist(DatabaseTypes database)
    {
        // This is the smart playlist counterpart of MovePlaylist, setting Folder_id on tblSmps.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblSmps SET Folder_id = @folderid WHERE smp_id=@plsid",
            _ => string.Empty
        };
    }


    /// <summary>
    /// Gets a Playlist by attributes
    /// </summary>
    public static string GetPlaylistByAttributes(DatabaseTypes database)
    {
        // Matches name and folder exactly, with no user or System filter. Because
        // folder_id=@folderid is plain equality, a NULL @folderid matches no rows. Duplicate names
        // in one folder give several rows.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT playlist_id FROM tblPlaylists WHERE Name=@name AND folder_id=@folderid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets detail Ids in a playlist
    /// </summary>
    public static string GetDetailIdsForPlaylist(DatabaseTypes database)
    {
        // Returns detail ids only, in playlist order; repeated tracks repeat.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT detail_id FROM tblEntries WHERE playlist_id=@plsid ORDER BY Order_ID",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Deletes all entries for a playlist
    /// </summary>
    public static string DeleteEntriesFromPlaylist(DatabaseTypes database)
    {
        // The text is the same as ClearPlaylist: every entry of @plsid is deleted and the playlist
        // row stays.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"DELETE FROM tblEntries WHERE playlist_id=@plsid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets Playlists for an Item
    /// </summary>
    public static string PlaylistsForItem(DatabaseTypes database)
    {
        // Lists each playlist containing @detailid once, sorted by name. DISTINCT folds a track
        // entered twice into one row, and the tblDetail join requires the detail row to exist.
        // Play queues (System=1) are included.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"select distinct tblPlaylists.Playlist_id, tblPlaylists.Name from tblPlaylists inner join tblEntries on tblEntries.Playlist_id = tblPlaylists.Playlist_id inner join tblDetail on tblDetail.detail_id = tblentries.detail_id where tblDetail.detail_id = @detailid order by tblplaylists.name",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets Playlists for an Item excluding now playing
    /// </summary>
    public static string PlaylistsForItemNoNowplaying(DatabaseTypes database)
    {
        // This is PlaylistsForItem plus System = 0, which drops play queue rows. Only the MySQL
        // text backtick-quotes System.
        return database switch
        {
            DatabaseTypes.MySQL =>
                @"select distinct tblPlaylists.Playlist_id, tblPlaylists.Name from tblPlaylists inner join tblEntries on tblEntries.Playlist_id = tblPlaylists.Playlist_id inner join tblDetail on tblDetail.detail_id = tblentries.detail_id where tblDetail.detail_id = @detailid and tblPlaylists.`System` = 0 order by tblplaylists.name",
            DatabaseTypes.SQLServer or DatabaseTypes.PostgreSQL or DatabaseTypes.SQLite =>
                @"select distinct tblPlaylists.Playlist_id, tblPlaylists.Name from tblPlaylists inner join tblEntries on tblEntries.Playlist_id = tblPlaylists.Playlist_id inner join tblDetail on tblDetail.detail_id = tblentries.detail_id where tblDetail.detail_id = @detailid and tblPlaylists.System = 0 order by tblplaylists.name",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets detail id for a playlist
    /// </summary>
    public static string GetEntitiesForPlaylist(DatabaseTypes database)
    {
        // Returns each detail id with its order_id, so a caller can address an entry by position,
        // which is the key RemoveFromPlaylist deletes by.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT detail_id, order_id FROM tblEntries WHERE playlist_id=@plsid ORDER BY order_id",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets count of items for playlist
    /// </summary>
    public static string GetItemsForPlaylist(DatabaseTypes database)
    {
        // Counts entries with a non-NULL detail_id, so it differs from GetPlaylistTrackCount's
        // count(entry_id) only where detail_id is NULL. An empty playlist gives 0.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT count(detail_id) FROM tblEntries WHERE playlist_id=@plsid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets Playlist Folder Name by Folder Id
    /// </summary>
    public static string GetPlaylistFolderNameByFolderId(DatabaseTypes database)
    {
        // Returns the folder name, or no row for an unknown id.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Folder_Name FROM tblPlaylistFolders WHERE folder_id=@folderid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets Smart Playlist Folder Name by Folder Id
    /// </summary>
    public static string GetSmartPlaylistFolderNameByFolderId(DatabaseTypes database)
    {
        // This is the smart playlist folder counterpart, reading tblSmpFolders.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Folder_Name FROM tblSmpFolders WHERE folder_id=@folderid",
            _ => string.Empty
        };

    }
    
    /// <summary>
    /// Locks/Unlocks a Playlist
    /// </summary>
    public static string LockUnlockPlaylist(DatabaseTypes database)
    {
        // Writes @locked as given. The text does not toggle, so the caller supplies the new value.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblPlaylists SET locked=@locked WHERE playlist_id=@plsid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Shares or unshares a playlist
    /// </summary>
    public static string SharePlaylist(DatabaseTypes database)
    {
        // Writes @shared as given; GetSharedPlaylists lists the rows where it is 1.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblPlaylists SET shared=@shared WHERE playlist_id=@plsid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets track ids and key for a playlist harmonic mix
    /// </summary>
    public static string HarmonicMix(DatabaseTypes database)
    {
        // Returns detail id, tkey and bpm for each entry in playlist order. A track entered twice
        // appears twice, and the inner join drops entries without a tblDetail row.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"select tbldetail.detail_id, tbldetail.tkey, tbldetail.bpm from tbldetail inner join tblentries on tblentries.detail_id = tbldetail.detail_id where tblentries.playlist_id = @plsid order by tblentries.order_id ",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Gets the playlist folder id for a playlist
    /// </summary>
    public static string GetPlaylistFolderByPlaylist(DatabaseTypes database)
    {
        // Returns the playlist's folder_id. A NULL folder_id comes back as a row holding NULL,
        // which differs from no row for an unknown id.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT folder_id FROM tblplaylists WHERE playlist_id=@plsid",
            _ => string.Empty
        };

    }

    /// <summary>
    /// Gets a playlist 
    /// </summary>
    public static string GetPlaylistById(DatabaseTypes database)
    {
        // This is the single-playlist form of GetPlaylists, without the created column. The
        // playlist_id = @plsid condition keeps at most one row, and the System=0 and User_Id
        // filters mean a play queue or another user's playlist returns none. PostgreSQL uses a
        // LEFT JOIN and the others the equivalent RIGHT JOIN, so an empty playlist still returns
        // cnt 0.
        return database switch
        {
            DatabaseTypes.PostgreSQL =>
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared FROM tblPlaylists LEFT JOIN tblEntries ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND User_Id = @userid AND tblplaylists.playlist_id = @plsid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared",
            DatabaseTypes.MySQL =>
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE `System`=0 AND User_Id = @userid AND tblplaylists.playlist_id = @plsid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared",
            DatabaseTypes.SQLServer or DatabaseTypes.SQLite =>
                @"SELECT count(tblEntries.Playlist_id) as cnt, tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared FROM tblEntries RIGHT JOIN tblPlaylists ON tblPlaylists.Playlist_id = tblEntries.Playlist_id WHERE System=0 AND User_Id = @userid AND tblplaylists.playlist_id = @plsid GROUP BY tblPlaylists.Playlist_Id, tblPlaylists.Name, tblPlaylists.Folder_Id, tblPlaylists.locked, tblPlaylists.Shared",
            _ => string.Empty
        };

    }

    /// <summary>
    /// Gets Unique keys for a playlist
    /// </summary>
    public static string GetKeysForPlaylist(DatabaseTypes database)
    {
        // Returns the distinct tkey values across the playlist's tracks, in no set order. DISTINCT
        // groups NULLs, so missing keys come back as a single NULL row.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"select distinct tbldetail.tkey from tbldetail inner join tblentries on tblentries.Detail_ID = tbldetail.Detail_ID where tblentries.Playlist_ID = @plsid",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Shares/Unshares a smart playlist
    /// </summary>
    public static string ShareSmartPlaylist(DatabaseTypes database)
    {
        // The smart playlist id is bound as @playlistid here, unlike the @plsid used by the other
        // tblSmps statements.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"UPDATE tblSmps SET shared=@shared WHERE smp_id=@playlistid",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets All Playlist detail Ids
    /// </summary>
    public static string GetAllPlaylistDetailIds(DatabaseTypes database)
    {
        // Returns every entry of every playlist, play queues included, as playlist and detail
        // pairs in no set order. It reads tblentries alone.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT playlist_id, detail_id FROM tblentries",
            _ => string.Empty
        };
    }
    
    /// <summary>
    /// Gets All Playlist entries
    /// </summary>
    public static string GetAllPlaylistLookup(DatabaseTypes database)
    {
        // Works like GetAllPlaylistDetailIds, but the inner join keeps only entries whose playlist
        // row exists. This text ends with a semicolon.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT tblplaylists.Playlist_ID, tblentries.detail_id FROM tblentries INNER JOIN tblplaylists ON tblentries.playlist_id = tblplaylists.Playlist_ID;",
            _ => string.Empty
        };

    }
    
    /// <summary>
    /// Creates a playlist
    /// </summary>
    public static string CreatePlaylist(DatabaseTypes database)
    {
        // Writes System as 0 so the playlist shows in the user listings; MySQL backtick-quotes
        // System. The insert returns no id, so GetPlaylistIdByName can read it back by name.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.SQLite =>
                @"INSERT INTO tblPlaylists (Name, System, User_Id, folder_id, Shared, created) VALUES (@name, 0, @userid, @folderid, @shared, @created)",
            DatabaseTypes.MySQL =>
                @"INSERT INTO tblPlaylists (Name, `System`, User_Id, folder_id, Shared, created) VALUES (@name, 0, @userid, @folderid, @shared, @created)",
            _ => string.Empty
        };
    }


    /// <summary>
    /// Gets  playlist id by name
    /// </summary>
    public static string GetPlaylistIdByName(DatabaseTypes database)
    {
        // This is not limited by user or folder; of a name shared by several playlists the
        // highest id, the newest playlist, is returned.
        return database switch
        {
            DatabaseTypes.PostgreSQL or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.SQLite =>
                @"SELECT Max(Playlist_Id) FROM tblPlaylists WHERE Name=@name",
            _ => string.Empty
        };


    }
}
