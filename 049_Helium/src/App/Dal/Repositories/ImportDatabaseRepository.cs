/*
 * Copies the contents of an older database, reached through a second connection, into the database
 * behind this repository's Connection, then repairs and cleans the copied data. ImportDatabase
 * drives a fixed sequence: it migrates autocorrect settings, empties the user tables and imports
 * tables one at a time, users and lookup tables first and tblDetail before the link tables keyed
 * by detail_id. On a MySQL target it commits after each table. Each table goes through
 * ImportTable, which wraps ImportTableRows in auto-increment and SQL Server IDENTITY_INSERT
 * switching; ImportTableRows reads all source rows into memory and inserts them with one
 * parameterised statement whose columns are matched by name. The source connection and repository
 * live in fields set by ImportDatabase or ImportReviews, and progress goes to the bound
 * IProgressUpdater as a step counter plus a per-table percentage.
 */
using Helium.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;
using Helium.App.Dal.Helpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Models;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Core.Utils;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.App.Dal.Repositories
{
    /// <summary>
    /// Repository class for importing an older Helium Database
    /// into the current Helium Database
    /// </summary>
    public class ImportDatabaseRepository : RepositoryBase, IImportDatabaseRepository
    {
        /// <summary>
        /// Passes the target connection to RepositoryBase and keeps the settings object that
        /// MigrateSettings fills from the source database; ImportDatabase skips that migration when
        /// the object is null.
        /// </summary>
        public ImportDatabaseRepository(IConnection connection, IExtendedLogging extendedLogging, IImLog log, IWordReplacerCapitalizerSettings wordReplacerCapitalizerSettings, 
                IConnectionProps connectionProps, IFromGenerator fromGenerator)
            : base(connection, log, extendedLogging, connectionProps, fromGenerator)
            => _wordReplacerCapitalizerSettings = wordReplacerCapitalizerSettings;

        /// <summary>
        /// Receives the capitalization list, word replacements and delimiters read from the
        /// source's autocorrect template, and is written out by SaveData in MigrateSettings.
        /// </summary>
        private IWordReplacerCapitalizerSettings _wordReplacerCapitalizerSettings;

        /// <summary>
        /// Connection to the older source database, assigned by ImportDatabase or ImportReviews.
        /// GetRowsForOperation, GetDbVersionForImportDb and ImportTableRows all dereference it, so
        /// they must only run after one of those entry points has set it.
        /// </summary>
        private Connection _importConnection;
        /// <summary>
        /// Repository wrapper around _importConnection, used for reads and timeout settings on the
        /// source side while the inherited members of this class act on the target.
        /// </summary>
        private RepositoryBase _importRepository;

        /// <summary>
        /// Both checks read the type of the target Connection, not the source, so identity handling
        /// and duplicate cleanup follow the target's database type.
        /// </summary>
        private bool IsMySql
            => Connection.DatabaseType == DatabaseTypes.MySQL;

        private bool IsSqlServer
            => Connection.DatabaseType == DatabaseTypes.SQLServer;

        /// <summary>
        /// Describes a table import operation: source query (from the old database)
        /// and target schema query (from the new database, used for column names).
        /// The LogName falls back to the table name when not specified.
        /// </summary>
        private record TableImportStep(
            string TableName,
            string SourceSql,
            string TargetSchemaSql,
            bool SkipAutoIncDisabling = false,
            string? LogName = null)
        {
            /// <summary>
            /// The positional parameter is redeclared as a property with an initializer, and that
            /// initializer is what applies the fallback; every entry in ImportSteps passes a
            /// LogName, so the fallback only matters for entries added without one.
            /// </summary>
            public string? LogName { get; init; } = LogName ?? TableName;
        }

        /// <summary>
        /// Ordered table list that ImportDatabase reads through Skip/Take windows covering indexes
        /// 1–4, 7–9 and 12–27. The entries at indexes 0, 5, 6, 10 and 11 (tblUser,
        /// tblPlaylistFolders, tbllabels, tblalbumrating, tblDetail) are imported only by explicit
        /// ImportTable calls with the same SQL, so editing them here has no effect, and inserting
        /// or removing an entry shifts every later window. Each TargetSchemaSql filters on an ID of
        /// -1 so that it returns column metadata without rows.
        /// </summary>
        private static readonly TableImportStep[] ImportSteps =
        {
            new("tblUser",
                "SELECT User_Id, VisualName, UserName, UserPassword, DefaultUser, Avatar FROM tblUser",
                "SELECT user_id, visualname, username, userpassword, defaultuser, avatar FROM tblUser WHERE User_ID = -1",
                LogName: "Users"),
            new("tblUserGroup",
                "SELECT UserGroup_id, User_Id, Group_Id FROM tblUserGroup",
                "SELECT UserGroup_id, User_Id, Group_Id FROM tblUserGroup WHERE User_ID = -1",
                LogName: "UserGroups"),
            new("tblUserMap",
                "SELECT Alias, User_Id FROM tblUserMap",
                "SELECT Alias, User_Id FROM tblUserMap WHERE UserMap_ID = -1",
                LogName: "UserMaps"),
            new("tblCountries",
                "SELECT Country_ID, CountryName FROM tblCountries",
                "SELECT Country_ID, CountryName FROM tblCountries WHERE Country_ID = -1",
                LogName: "Countries"),
            new("tblgenres",
                "SELECT Genre_ID, GenreName FROM tblGenres",
                "SELECT Genre_ID, GenreName FROM tblGenres WHERE Genre_ID = -1",
                LogName: "Genres"),
            new("tblPlaylistFolders",
                "SELECT Folder_Id, Folder_name, Folder_Parent_id, User_Id FROM tblPlaylistFolders",
                "SELECT Folder_Id, Folder_name, Folder_Parent_id, User_Id FROM tblPlaylistFolders WHERE Folder_Id = -1",
                LogName: "PlaylistFolders"),
            new("tbllabels",
                "SELECT Label_id, Country_id, LabelName, Profile, LabelUrl, LabelPicturePath, ContactInfo, Formed, Disbanded, ParentLabel FROM tblLabels",
                "SELECT Label_id, Country_id, LabelName, Profile, LabelUrl, LabelPicturePath, ContactInfo, Formed, Disbanded, ParentLabel FROM tblLabels WHERE label_id=-1",
                LogName: "Labels"),
            new("tblartists",
                "SELECT * FROM tblArtists",
                "SELECT * FROM tblArtists WHERE Artist_id = -1",
                LogName: "Artists"),
            new("tblartistrating",
                "SELECT * FROM tblArtistRating",
                "SELECT * FROM tblArtistRating WHERE ArtistRating_id=-1",
                LogName: "ArtistRatings"),
            new("tblalbums",
                "SELECT Album_ID, AlbumName, AlbumSortorder, AlbumSubtitle, AlbumArtist, AlbumPicturePath, AlbumLabel, TotalItems, TotalLength, TotalSize, Releasetype, ReleaseYear, PartOfSeries, TotalCDs, ArtistSortOrder, AlbumPath, AddedDate, AlbumVersion, RecYear FROM tblAlbums",
                "SELECT Album_ID, AlbumName, AlbumSortorder, AlbumSubtitle, AlbumArtist, AlbumPicturePath, AlbumLabel, TotalItems, TotalLength, TotalSize, Releasetype, ReleaseYear, PartOfSeries, TotalCDs, ArtistSortOrder, AlbumPath, AddedDate, AlbumVersion, RecYear FROM tblAlbums WHERE Album_ID=-1",
                LogName: "Albums"),
            new("tblalbumrating",
                "SELECT * FROM tblAlbumRating",
                "SELECT * FROM tblAlbumRating WHERE AlbumRating_ID = -1",
                LogName: "AlbumRatings"),
            new("tblDetail",
                "SELECT * FROM tblDetail",
                "SELECT * FROM tblDetail WHERE Detail_ID=-1",
                LogName: "Detail"),
            new("tblrating",
                "select tblRating.Rating_ID, tblrating.detail_id, tblrating.user_id, tblrating.rating, tblrating.isfavourite, tblrating.isdirty from tblrating inner join tbldetail on tbldetail.detail_id = tblrating.detail_id ",
                "SELECT Rating_ID, detail_id, user_id, rating, isfavourite, isdirty FROM tblRating WHERE Rating_ID = -1",
                LogName: "Ratings"),
            new("tblartist_x_detail",
                "SELECT tblArtist_x_detail.Artist_ID, tblArtist_x_detail.Detail_ID, tblArtist_x_detail.artist, tblArtist_x_detail.ArtistFunction, tblArtist_x_detail.OrderNumber, tblArtist_x_detail.ArtistSortOrder FROM tblArtist_x_Detail inner join tbldetail on tbldetail.detail_id = tblArtist_x_detail.detail_id; ",
                "SELECT Artist_ID, Detail_ID, artist, ArtistFunction, OrderNumber, ArtistSortOrder FROM tblArtist_x_Detail WHERE Artist_ID = -1",
                SkipAutoIncDisabling: true,
                LogName: "ArtistXDetail"),
            new("tblcomments",
                "SELECT tblComments.* FROM tblComments inner join tbldetail on tbldetail.detail_id = tblComments.detail_id WHERE(tbldetail.ItemType<> 3 AND tbldetail.ItemType<> 4 AND tbldetail.ItemType<> 8 AND tbldetail.ItemType<> 10) OR(tbldetail.ItemType IS NULL)",
                "SELECT * FROM tblComments WHERE Comment_ID = -1",
                LogName: "Comments"),
            new("tbllyrics",
                "SELECT tblLyrics.detail_id, tblLyrics.lyrics FROM tblLyrics inner join tbldetail on tbldetail.detail_id = tblLyrics.detail_id WHERE(tbldetail.ItemType<> 3 AND tbldetail.ItemType<> 4 AND tbldetail.ItemType<> 8 AND tbldetail.ItemType<> 10) OR(tbldetail.ItemType IS NULL)",
                "SELECT Detail_ID, Lyrics FROM tblLyrics WHERE Lyrics_ID = -1",
                SkipAutoIncDisabling: true,
                LogName: "Lyrics"),
            new("tblhistory",
                "SELECT tblHistory.* FROM tblHistory inner join tbldetail on tbldetail.detail_id = tblHistory.detail_id WHERE(tbldetail.ItemType<> 3 AND tbldetail.ItemType<> 4 AND tbldetail.ItemType<> 8 AND tbldetail.ItemType<> 10) OR(tbldetail.ItemType IS NULL)",
                "SELECT * FROM tblHistory WHERE history_id = -1",
                SkipAutoIncDisabling: true,
                LogName: "History"),
            new("tblentries",
                "SELECT tblEntries.playlist_id, tblEntries.detail_id, tblEntries.order_id, tblEntries.manual FROM tblEntries inner join tbldetail on tbldetail.detail_id = tblEntries.detail_id ",
                "SELECT playlist_id, detail_id, order_id, manual FROM tblEntries WHERE Entry_ID = -1",
                SkipAutoIncDisabling: true,
                LogName: "Entries"),
            new("tblgenre_x_detail",
                "SELECT tblGenre_x_Detail.* FROM tblGenre_x_Detail inner join tbldetail on tbldetail.detail_id = tblGenre_x_Detail.detail_id ",
                "SELECT * FROM tblGenre_x_Detail WHERE GenreXDetailPK = -1",
                LogName: "GenreXDetail"),
            new("tbllabels_x_detail",
                "SELECT tblLabels_x_Detail.label_id, tblLabels_x_Detail.detail_id FROM tblLabels_x_Detail inner join tbldetail on tbldetail.detail_id = tblLabels_x_Detail.detail_id WHERE(tbldetail.ItemType<> 3 AND tbldetail.ItemType<> 4 AND tbldetail.ItemType<> 8 AND tbldetail.ItemType<> 10) OR(tbldetail.ItemType IS NULL)",
                "SELECT Label_id, Detail_id FROM tblLabels_x_Detail WHERE LabelXDetailPK = -1",
                SkipAutoIncDisabling: true,
                LogName: "LabelXDetail"),
            new("tblid",
                "SELECT IDType, ID, ReferenceId FROM tblId",
                "SELECT IDType, ID, ReferenceId FROM tblid WHERE Master_id = -1",
                SkipAutoIncDisabling: true,
                LogName: "Ids"),
            new("tblAddPaths",
                "SELECT Path,AutoSync FROM tblAddPaths",
                "SELECT Path, AutoSync FROM tblAddPaths WHERE AddPath_ID=-1",
                SkipAutoIncDisabling: true,
                LogName: "AddPaths"),
            new("tblSmpFolders",
                "SELECT Folder_Id, Folder_name, Folder_Parent_id, User_Id FROM tblSmpFolders",
                "SELECT Folder_id, Folder_name, Folder_Parent_id, User_Id FROM tblSmpFolders WHERE Folder_Id = -1",
                LogName: "SmpFolders"),
            new("tblSmps",
                "SELECT smp_id, Name, Comment, Definition, folder_id, user_id, shared FROM tblSmps",
                "SELECT smp_id, name, comment, definition, folder_id, user_id, shared FROM tblSmps WHERE smp_id = -1",
                LogName: "Smps"),
            new("tblAlbumCollections",
                "SELECT AlbumCollection_ID,CollectionName FROM tblAlbumCollections",
                "SELECT AlbumCollection_ID,CollectionName FROM tblAlbumCollections WHERE AlbumCollection_ID=-1",
                LogName: "AlbumCollections"),
            new("tblAlbumCollections_x_Albums",
                "SELECT Album_ID,AlbumCollection_ID FROM tblAlbumCollections_x_Albums",
                "SELECT Album_ID,AlbumCollection_ID FROM tblAlbumCollections_x_Albums WHERE Album_id=-1",
                SkipAutoIncDisabling: true,
                LogName: "AlbumCollections_x_Albums"),
            new("tblVolumes",
                "SELECT collection_id,name,parent_id, path FROM tblVolumes",
                "SELECT collection_id,name,parent_id, path FROM tblVolumes WHERE collection_id=-1",
                LogName: "Volumes"),
            new("tblvolume_x_detail",
                "SELECT detail_id, volume_id FROM tblvolume_x_detail",
                "SELECT detail_id, volume_id FROM tblvolume_x_detail WHERE detail_id=-1",
                SkipAutoIncDisabling: true,
                LogName: "Volumes_x_Detail"),
        };

        /// <summary>
        /// Tables that never get SET IDENTITY_INSERT on SQL Server. Lookups ignore case, so a name
        /// spelled differently in ImportSteps, such as "tblartist_x_detail", still matches
        /// "tblArtist_x_Detail".
        /// </summary>
        private static readonly HashSet<string> NonIdentityTables = new(StringComparer.OrdinalIgnoreCase)
        {
            "tblAlbumReview", "tblTexts", "tblSettings",
            "tblArtist_x_Detail", "tbllyrics", "tblentries",
            "tblLabels_x_Detail", "tblid", "tblAddPaths",
            "tblAlbumCollections_x_Albums",
            "tblvolume_x_detail",
            "tblArtists_x_album",
        };

        /// <summary>
        /// Checked against lower-cased target column names in ImportTableRows. A listed column is
        /// left out of the INSERT even when the source query selects it, as tblUser's source SQL
        /// does with Avatar.
        /// </summary>
        private static readonly HashSet<string> BlacklistedColumns = new(StringComparer.OrdinalIgnoreCase)
        {
            // Obsolete column, dropped from the target column list.
            "avatar",
        };

        /// <summary>
        /// Bindables
        /// </summary>
        
        public IProgressUpdater ProgressUpdater { get; set; }
        public ICancellation Cancellation { get; set; }

        /// <summary>
        /// Both objects must be bound before ImportDatabase runs, because ReportProgress and
        /// AdvanceStep call ProgressUpdater without a null check.
        /// </summary>
        public void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater)
        {
            Cancellation     = cancellation;
            ProgressUpdater  = progressUpdater;
        }

        /// <summary>
        /// Generic table importer. Reads rows from the source DB and
        /// INSERTs them into the target DB with named parameters per row.
        /// Skips columns that don't exist in the target schema
        /// and blacklisted obsolete columns.
        /// </summary>
        private void ImportTable(
            Connection con,
            string tableName,
            string importSql,
            string targetSchemaSql,
            bool skipAutoIncDisabling)
        {
            Log.Debug($"Importing {tableName}");

            // AutoIncrement Deactivation
            if (!skipAutoIncDisabling)
            {
                // Auto-increment is switched off through the helper before any insert and switched
                // back on in the finally block, so a failing insert still gets the reactivation.
                // Steps with SkipAutoIncDisabling skip both calls.
                ImportDatabaseHelpers.InactivateAutoInc(con, this, tableName);
                Log.Debug($"Disabled auto-inc for {tableName}");
            }

            // Computed once, so the ON branch here and the OFF branch in finally always agree for
            // the same table.
            var isNonIdentityTable = NonIdentityTables.Contains(tableName);

            // Identity Insert (SQL Server only)
            if (IsSqlServer)
            {
                if (!isNonIdentityTable)
                {
                    // On SQL Server an identity column rejects explicit values unless
                    // IDENTITY_INSERT is ON, and only one table per session may have it ON at a
                    // time. The finally block turns it OFF again so that the next table can switch
                    // it on.
                    ExecuteNonQueryUsingSpecificCon(
                        $"SET IDENTITY_INSERT {tableName} ON", 
                        con.DatabaseConnection, 
                        DatabaseTypes.Undefined);
                }
            }

            try
            {
                // The total comes from COUNT(*) over the whole source table and serves as the
                // progress denominator. It can differ from the number of rows the import SQL
                // returns when that SQL joins or filters.
                var rows = GetRowsForOperation(tableName);
                var imported = ImportTableRows(con, tableName, importSql, targetSchemaSql, rows);
                // imported is the number of rows the source query returned, including rows whose
                // INSERT affected nothing, while rows is the COUNT(*) total.
                Log.Info($"Imported {imported} rows of {rows} for {tableName}");
            }
            finally
            {
                // Reactivate Auto-Inc
                if (!skipAutoIncDisabling)
                {
                    ImportDatabaseHelpers.ActivateAutoInc(con, this, tableName);
                }

                if (IsSqlServer)
                {
                    if (!isNonIdentityTable)
                    {
                        ExecuteNonQueryUsingSpecificCon(
                            $"SET IDENTITY_INSERT {tableName} OFF", 
                            con.DatabaseConnection, 
                            DatabaseTypes.Undefined);
                    }
                }
            }
        }

        /// <summary>
        /// Single-pass importer that materialises the source rows in memory,
        /// builds a parameterised INSERT once per operation, then executes it
        /// for each row.
        /// </summary>
        private int ImportTableRows(
            Connection con,
            string tableName,
            string importSql,
            string targetSchemaSql,
            int rowCount)
        {
            // Step 1: read source rows fully into memory as a list of columns.
            // Also record the SOURCE column-name order, used to match values
            // to the target columns by name.
            var sourceColumnNames = new List<string>();
            var sourceRows = new List<List<object>>();
            // Rows are read completely and the reader is disposed before any target statement
            // runs, so no source reader stays open while the INSERTs execute.
            using (var reader = _importRepository.ExecuteReader(importSql, _importConnection))
            {
                var firstRow = true;
                while (reader.Read())
                {
                    // Column names are taken from the first row only. When the query returns no
                    // rows, the list stays empty and the method returns 0 before it touches the
                    // target.
                    if (firstRow)
                    {
                        for (var i = 0; i < reader.FieldCount; i++)
                            sourceColumnNames.Add(reader.GetName(i).ToLowerInvariant());
                        firstRow = false;
                    }
                    var values = new List<object>(reader.FieldCount);
                    for (var i = 0; i < reader.FieldCount; i++)
                        values.Add(reader[i]); // boxes + handles DBNull
                    sourceRows.Add(values);
                }
            }

            if (sourceRows.Count == 0)
                return 0;

            // Step 2: target column names. These drive the INSERT column list
            // (BlacklistedColumns are skipped).
            var targetColumns = new List<string>();
            // The schema query returns no rows; only the reader's field metadata is used. The
            // INSERT column list therefore follows the target table's column order even when the
            // source query is SELECT *.
            using (var reader = ExecuteReader(targetSchemaSql, con))
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var name = reader.GetName(i).ToLowerInvariant();
                    if (!BlacklistedColumns.Contains(name))
                        targetColumns.Add(name);
                }
            }

            // Example for SQL Server with table tblUser and columns user_id, visualname: INSERT
            // INTO [tblUser] ([user_id],[visualname]) VALUES (@p0,@p1).
            var insertSql = BuildInsertQuery(con.DatabaseType, tableName, targetColumns);

            // Step 3: for each target column, find its index in the source result.
            // -1 means the column is missing from the source data and will be
            // filled with DBNull at row-emit time.
            var sourceIndexMap = BuildColumnMap(targetColumns, sourceColumnNames, tableName);

            // Step 4: one reusable parameter per target column.
            var parameters = new List<DatabaseParameter>(targetColumns.Count);
            // The names must match the @p0..@pN placeholders from BuildInsertQuery position for
            // position, since values are assigned by column index.
            for (var i = 0; i < targetColumns.Count; i++)
                parameters.Add(new DatabaseParameter($"@p{i}", DBNull.Value));

            // Step 5: iterate the materialised rows.
            var oldPercent    = -1;
            var skippedCount  = 0;

            DeactivateLog = true; // suppress per-row spam
            for (var rowIdx = 0; rowIdx < sourceRows.Count; rowIdx++)
            {
                // Progress uses the zero-based row index against the COUNT(*) total; for example,
                // row index 250 of 1000 reports 25%.
                ReportProgress(rowIdx, rowCount, ref oldPercent);
                var srcRow = sourceRows[rowIdx];

                // The parameters are shared across rows, so every value is reset to DBNull first.
                // Otherwise a target column missing from the source (map value -1) would carry
                // over the previous row's value.
                foreach (var prm in parameters)
                    prm.Value = DBNull.Value;

                // Example: target [user_id, visualname, username] with source [user_id, username,
                // visualname, avatar] gives the map [0, 2, 1], so the parameters take srcRow[0],
                // srcRow[2] and srcRow[1].
                for (var colIdx = 0; colIdx < targetColumns.Count; colIdx++)
                {
                    var srcIdx = sourceIndexMap[colIdx];
                    if (srcIdx >= 0)
                        parameters[colIdx].Value = srcRow[srcIdx];
                }

                // Returned value is "rows affected" — 0 counts as a skipped row.
                var affected = ExecuteNonQueryUsingSpecificCon(
                    insertSql, con.DatabaseConnection, parameters, null, false);
                // A non-positive result is only counted for the warning below. An INSERT that
                // throws still leaves the loop and passes through ImportTable's finally block.
                if (affected <= 0)
                    skippedCount++;
            }
            DeactivateLog = false;

            if (skippedCount > 0)
                Log?.Warning($"Skipped {skippedCount} already-existing row(s) while importing {tableName}");

            // Returns the number of source rows attempted, not the number inserted, so the skipped
            // rows are included.
            return sourceRows.Count;
        }

        internal static string BuildInsertQuery(DatabaseTypes databaseType, string tableName, List<string> columnNames)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO ");
            sb.Append(QuoteIdentifier(databaseType, tableName));
            sb.Append(" (");
            for (var i = 0; i < columnNames.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append(QuoteIdentifier(databaseType, columnNames[i]));
            }
            sb.Append(") VALUES (");
            for (var i = 0; i < columnNames.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append('@').Append('p').Append(i);
            }
            sb.Append(')');
            return sb.ToString();
        }

        /// <summary>
        /// SQL Server gets brackets and MySQL backticks; any other type, PostgreSQL included, gets
        /// the name unquoted.
        /// </summary>
        internal static string QuoteIdentifier(DatabaseTypes databaseType, string identifier) => databaseType switch
        {
            DatabaseTypes.SQLServer => $"[{identifier}]",
            DatabaseTypes.MySQL => $"`{identifier}`",
            _ => identifier,
        };

        /// <summary>
        /// Computes the source-column-index for each target column by name.
        /// -1 for target columns missing from the source result.
        /// </summary>
        internal static int[] BuildColumnMap(
            List<string> targetNames,
            List<string> sourceNames,
            string tableName)
        {
            var targetRange  = new int[targetNames.Count];

            for (var i = 0; i < targetNames.Count; i++)
            {
                // List.IndexOf uses ordinal equality and returns the first match. Both lists
                // arrive lower-cased from ImportTableRows, which is what makes the match ignore
                // case.
                var srcIdx = sourceNames.IndexOf(targetNames[i]);
                targetRange[i] = srcIdx;
            }

            return targetRange;
        }

        /// <summary>
        /// Equals the number of AdvanceStep calls in one ImportDatabase run: counting them through
        /// that method gives 36, so the last call reports step 36 of 36.
        /// </summary>
        private static int TotalSteps => 36; 

        /// <summary>
        /// Reset to 0 when an import starts and incremented only by AdvanceStep. ReportProgress
        /// sends it unchanged, so each per-row percentage is tied to the current step.
        /// </summary>
        private int _currentStep = 0;

        private void ReportProgress(int current, int total, ref int oldPercent)
        {
            // A zero or negative total, for example an empty source table, sends no per-row
            // progress at all.
            if (total <= 0) return;
            // The value is truncated and the row index is zero-based, so the last row of 1000
            // reports 99, not 100.
            var newPercent = (int)Math.Truncate((double)current / total * 100);
            if (newPercent != oldPercent)
            {
                oldPercent = newPercent;
                ProgressUpdater.UpdateUiMultipleSteps(newPercent, TotalSteps, _currentStep);
            }
        }

        private void AdvanceStep()
        {
            _currentStep++;
            // Sends the fixed percent value 101 together with the new step number, separately from
            // the per-row percentages that ReportProgress sends.
            ProgressUpdater.UpdateUiMultipleSteps(101, TotalSteps, _currentStep);
        }

        /// <summary>Normalize byte/int/long to int.</summary>
        private static int GetDbInt(object? o) => o switch
        {
            byte b => b,
            int i => i,
            long l => (int)l,
            _ => -1
        };

        /// <summary>
        /// The table name is concatenated into the SQL, and the count runs on the source connection
        /// rather than the target.
        /// </summary>
        private int GetRowsForOperation(string tableName)
        {
            var sql = "SELECT COUNT(*) FROM " + tableName;
            return ExecuteScalar<int>(sql, _importConnection.DatabaseConnection, _importConnection.DatabaseType);
        }

        /// <summary>
        /// Both '.' and ',' are replaced by the current culture's decimal separator before
        /// double.Parse, which also uses the current culture. A stored "12.05" or "12,05" therefore
        /// parses to 12.05 under either kind of culture. A non-numeric version makes Parse throw,
        /// which ends ImportDatabase before any table is touched.
        /// </summary>
        private double GetDbVersionForImportDb()
        {
            return double.Parse(ExecuteScalar<string>(
                "SELECT version FROM tblVersion",
                _importConnection.DatabaseConnection,
                _importConnection.DatabaseType)
                    .Replace('.', Convert.ToChar(
                        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                    .Replace(',', Convert.ToChar(
                        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
        }

        /// <summary>
        /// Checks the type of the class's target Connection, not of con. On MySQL it sends an
        /// explicit Commit on con; on any other type it does nothing.
        /// </summary>
        private void ForceCommit(Connection con)
        {
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                ExecuteNonQueryUsingSpecificCon("Commit;", con.DatabaseConnection, DatabaseTypes.Undefined);
        }

        /// <summary>
        /// Each statement runs through ExecNonQueryUsingNewConnection, so each goes out on its own
        /// target connection. The third statement sets both timeouts again in one batch with
        /// smaller values.
        /// </summary>
        private void SetMySqlTimeouts()
        {
            ExecNonQueryUsingNewConnection("set @@session.net_read_timeout = 999999;");
            ExecNonQueryUsingNewConnection("set @@session.net_write_timeout = 999999;");
            ExecNonQueryUsingNewConnection("set net_write_timeout=99999; set net_read_timeout=99999");
        }

        /// <summary>
        /// The same three statements sent through the source repository; ImportDatabase calls this
        /// only when the source connection is MySQL.
        /// </summary>
        private void SetMySqlTimeoutsForImport()
        {
            _importRepository.ExecNonQueryUsingNewConnection("set @@session.net_read_timeout = 999999;");
            _importRepository.ExecNonQueryUsingNewConnection("set @@session.net_write_timeout = 999999;");
            _importRepository.ExecNonQueryUsingNewConnection("set net_write_timeout=99999; set net_read_timeout=99999");
        }

        /// <summary>
        /// Empties the user-related target tables before tblUser is imported with its source IDs.
        /// tblUserMap, tblUserGroup, tblPlaylists and tblSmps all carry user_id columns, and they
        /// are deleted before tblUser itself.
        /// </summary>
        private void PrepareUsersImport(Connection con)
        {
            ExecuteNonQueryUsingSpecificCon("DELETE FROM tblUserMap", con.DatabaseConnection, DatabaseTypes.Undefined);
            ExecuteNonQueryUsingSpecificCon("DELETE FROM tblUserGroup", con.DatabaseConnection, DatabaseTypes.Undefined);
            ExecuteNonQueryUsingSpecificCon("DELETE FROM tblPlaylists", con.DatabaseConnection, DatabaseTypes.Undefined);
            ExecuteNonQueryUsingSpecificCon("DELETE FROM tblSmps", con.DatabaseConnection, DatabaseTypes.Undefined);
            ExecuteNonQueryUsingSpecificCon("DELETE FROM tblUser", con.DatabaseConnection, DatabaseTypes.Undefined);

            // The identity counters of tbluser and tblplaylists are reset only for MySQL and SQL
            // Server targets; other types keep their counters.
            if (con.DatabaseType == DatabaseTypes.MySQL)
            {
                ExecuteNonQueryUsingSpecificCon("ALTER TABLE tbluser AUTO_INCREMENT = 1;", con.DatabaseConnection, DatabaseTypes.Undefined);
                ExecuteNonQueryUsingSpecificCon("ALTER TABLE tblplaylists AUTO_INCREMENT = 1;", con.DatabaseConnection, DatabaseTypes.Undefined);
            }
            else if (con.DatabaseType == DatabaseTypes.SQLServer)
            {
                ExecuteNonQueryUsingSpecificCon("DBCC CHECKIDENT (tbluser, RESEED, 0)", con.DatabaseConnection, DatabaseTypes.Undefined);
                ExecuteNonQueryUsingSpecificCon("DBCC CHECKIDENT (tblplaylists, RESEED, 0)", con.DatabaseConnection, DatabaseTypes.Undefined);
            }
        }

        /// <summary>
        /// The source and target statements are chosen separately from each connection's own type,
        /// because the two connections need not be of the same type.
        /// </summary>
        private void ImportPlaylists(Connection con)
        {
            // MySQL needs the reserved keyword quoted
            var importSql = _importConnection.DatabaseType == DatabaseTypes.MySQL
                ? "SELECT Playlist_id, Name, Comment, `System`, folder_id, user_id, shared, sync FROM tblPlaylists"
                : "SELECT Playlist_id, Name, Comment, System, folder_id, user_id, shared, sync FROM tblPlaylists";
            var targetSql = con.DatabaseType == DatabaseTypes.MySQL
                ? "SELECT Playlist_id, Name, Comment, `System`, folder_id, user_id, shared, sync FROM tblPlaylists WHERE playlist_id=-1"
                : "SELECT Playlist_id, Name, Comment, System, folder_id, user_id, shared, sync FROM tblPlaylists WHERE playlist_id=-1";

            // Passing false turns auto-increment off around the insert. tblplaylists is not in
            // NonIdentityTables, so on SQL Server IDENTITY_INSERT is switched on as well.
            ImportTable(con, "tblplaylists", importSql, targetSql, false);
        }

        private void ImportAlbumReviews(Connection con)
        {
            try
            {
                // Passing true skips the auto-increment handling, and tblalbumreview matches
                // "tblAlbumReview" in NonIdentityTables, so no IDENTITY_INSERT is sent either.
                ImportTable(con, "tblalbumreview",
                    "SELECT Album_ID, albumreview from tblalbumreview",
                    "SELECT Album_ID, albumreview from tblalbumreview WHERE album_id=-1",
                    true);
            }
            catch (Exception ex)
            {
                // Any exception is logged as a warning and the import continues. ImportTable's
                // finally block has already run by the time the exception arrives here.
                Log.Warning($"Unable to import album reviews: {ex.Message}");
            }
        }

        /// <summary>
        /// Fixes artists with sub-tracks where TotalItems is 0 → set to 1.
        /// </summary>
        private void CorrectArtistsWithSubtracks(Connection con)
        {
            // All IDs are collected and the reader closed before the per-artist queries run on
            // other connections.
            var artistIds = new List<int>();
            using (var reader = ExecuteReader(
                "SELECT DISTINCT Artist_id FROM tblArtist_x_Detail INNER JOIN tblDetail " +
                "ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID " +
                "WHERE tblDetail.Parent_Detail_ID is not null ", con))
            {
                while (reader.Read())
                    artistIds.Add(GetDbInt(reader[0]));
            }

            foreach (var id in artistIds)
            {
                var sql = $"SELECT TotalItems FROM tblArtists WHERE Artist_id={id}";
                // The value is read through the default connection rather than con, and the update
                // goes out on a new connection.
                var val = ExecuteScalar<object?>(sql);
                // GetDbInt returns -1 for any type other than byte, int and long, so only NULL or
                // a zero stored as one of those types triggers the update. For example, TotalItems
                // NULL or 0 becomes 1, while 5 is left unchanged.
                if (val == DBNull.Value || GetDbInt(val) == 0)
                {
                    sql = $"UPDATE tblArtists SET TotalItems=1 WHERE Artist_id={id}";
                    ExecNonQueryUsingNewConnection(sql);
                }
            }
        }

        /// <summary>
        /// Corrects song offsets for sub-tracks and syncs parent metadata.
        /// </summary>
        private void CorrectSubtrackLengths(Connection con)
        {
            // The parents are the rows with Mixmaster=1; their children are the rows whose
            // Parent_Detail_ID points at them.
            var mixmasterIds = new List<int>();
            using (var reader = ExecuteReader(
                "SELECT Detail_ID FROM tblDetail WHERE Mixmaster=1", con))
            {
                while (reader.Read())
                    mixmasterIds.Add(DbHelpers.GetDbInt(reader, 0));
            }

            var songOffsets = new List<int>();
            var subtrackIds = new List<int>();

            foreach (var parentId in mixmasterIds)
            {
                subtrackIds.Clear();
                songOffsets.Clear();
                // songOffsets starts with 0 and gets the running total after each child, so it
                // holds one entry more than subtrackIds. Example: child lengths 180, 200 and 150
                // give [0, 180, 380, 530]; the children receive 0, 180 and 380, and 530 is never
                // written.
                songOffsets.Add(0);
                var currentSongLength = 0;

                using (var reader = ExecuteReader(
                    $"SELECT Detail_ID, songlength, current_track FROM tblDetail " +
                    $"WHERE Parent_Detail_ID={parentId} ORDER BY current_track", con))
                {
                    while (reader.Read())
                    {
                        subtrackIds.Add(DbHelpers.GetDbInt(reader, 0));
                        currentSongLength += DbHelpers.GetDbInt(reader, 1);
                        songOffsets.Add(currentSongLength);
                    }
                }

                // Offsets are paired by position with the children in current_track order, so each
                // child's offset is the summed length of the children before it.
                for (var j = 0; j < subtrackIds.Count; j++)
                {
                    var sql = $"UPDATE tblDetail SET songoffset={songOffsets[j]} WHERE detail_id={subtrackIds[j]}";
                    ExecNonQueryUsingNewConnection(sql);
                }

                // Get parent metadata
                var metadata = new SubtrackHelper();
                // If the parent row is not found, metadata keeps its initial values, and those
                // values are still written to the children below.
                using (var reader = ExecuteReader(
                    $"SELECT path, filename, current_cd, total_cds, current_track, albumartist, " +
                    $"bitrate, frequency, copyright, media, produced, publisher, albumsubtitle, " +
                    $"catalog_id, albumversion, encoded_by, software_settings, AddedDate, Album_ID, Album " +
                    $"FROM tblDetail WHERE detail_id={parentId}", con))
                {
                    if (reader.Read())
                    {
                        metadata.Path = DbHelpers.GetDbString(reader, 0);
                        metadata.Filename = DbHelpers.GetDbString(reader, 1);
                        metadata.CurrentCd = DbHelpers.GetDbInt(reader, 2);
                        metadata.TotalCds = DbHelpers.GetDbInt(reader, 3);
                        metadata.CurrentTrack = DbHelpers.GetDbInt(reader, 4);
                        metadata.AlbumArtist = DbHelpers.GetDbString(reader, 5);
                        metadata.Bitrate = DbHelpers.GetDbInt(reader, 6);
                        metadata.Frequency = DbHelpers.GetDbInt(reader, 7);
                        metadata.Copyright = DbHelpers.GetDbString(reader, 8);
                        metadata.Media = DbHelpers.GetDbString(reader, 9);
                        metadata.Produced = DbHelpers.GetDbString(reader, 10);
                        metadata.Publisher = DbHelpers.GetDbString(reader, 11);
                        metadata.AlbumSubtitle = DbHelpers.GetDbString(reader, 12);
                        metadata.CatalogId = DbHelpers.GetDbString(reader, 13);
                        metadata.AlbumVersion = DbHelpers.GetDbString(reader, 14);
                        metadata.EncodedBy = DbHelpers.GetDbString(reader, 15);
                        metadata.SoftwareSettings = DbHelpers.GetDbString(reader, 16);
                        // A NULL AddedDate on the parent gives the current time.
                        metadata.AddedDate = DbHelpers.GetDbDateTime(reader, 17);
                        metadata.Albumid = DbHelpers.GetDbInt(reader, 18);
                        metadata.Album = DbHelpers.GetDbString(reader, 19);
                    }
                }

                // The children are read again with the same query. subtrackIds was cleared first,
                // so it holds only this parent's children.
                subtrackIds.Clear();
                using (var reader = ExecuteReader(
                    $"SELECT Detail_ID, songlength, current_track FROM tblDetail " +
                    $"WHERE Parent_Detail_ID={parentId} ORDER BY current_track", con))
                {
                    while (reader.Read())
                        subtrackIds.Add(DbHelpers.GetDbInt(reader, 0));
                }

                // Each child gets a fresh parameter list and its own connection. The parent's
                // current_track goes into the child's ParentCurrentTrack, while the child's own
                // current_track is left as it is.
                foreach (var subId in subtrackIds)
                {
                    var parameters = new List<DatabaseParameter>
                    {
                        new("@path", metadata.Path),
                        new("@filename", metadata.Filename),
                        new("@currentCd", metadata.CurrentCd),
                        new("@totalCds", metadata.TotalCds),
                        new("@currentTrack", metadata.CurrentTrack),
                        new("@albumArtist", metadata.AlbumArtist),
                        new("@bitrate", metadata.Bitrate),
                        new("@frequency", metadata.Frequency),
                        new("@copyright", metadata.Copyright),
                        new("@produced", metadata.Produced),
                        new("@publisher", metadata.Publisher),
                        new("@albumSubtitle", metadata.AlbumSubtitle),
                        new("@catalogId", metadata.CatalogId),
                        new("@albumVersion", metadata.AlbumVersion),
                        new("@encodedBy", metadata.EncodedBy),
                        new("@softwareSettings", metadata.SoftwareSettings),
                        new("@addedDate", metadata.AddedDate),
                        new("@albumId", metadata.Albumid),
                        new("@album", metadata.Album),
                        new("@detailId", subId),
                    };

                    ExecNonQueryUsingNewConnection(
                        "UPDATE tblDetail SET path = @path, filename = @filename, current_cd = @currentCd, " +
                        "total_cds = @totalCds, ParentCurrentTrack = @currentTrack, albumartist = @albumArtist, " +
                        "bitrate = @bitrate, frequency = @frequency, copyright = @copyright, produced = @produced, " +
                        "publisher = @publisher, albumsubtitle = @albumSubtitle, catalog_Id = @catalogId, " +
                        "albumversion = @albumVersion, encoded_by = @encodedBy, software_Settings = @softwareSettings, " +
                        "AddedDate = @addedDate, Album_ID=@albumId, album=@album WHERE detail_id=@detailId",
                        parameters);
                }
            }
        }

        /// <summary>
        /// Removes albums that have no detail entries.
        /// </summary>
        private void RemoveOrphanedAlbums(Connection con)
        {
            // Album IDs are collected and the reader closed first; then each album is deleted by
            // ID on con using the target's type.
            var albumIds = new List<int>();
            using (var reader = ExecuteReader(
                "SELECT tblAlbums.Album_ID FROM tblAlbums where tblAlbums.Album_ID not in (select Album_ID from tblDetail)", con))
            {
                while (reader.Read())
                    albumIds.Add(DbHelpers.GetDbInt(reader, 0));
            }

            foreach (var id in albumIds)
            {
                var sql = $"DELETE FROM tblAlbums WHERE Album_ID={id}";
                ExecuteNonQueryUsingSpecificCon(sql, con.DatabaseConnection, con.DatabaseType);
            }
        }

        /// <summary>
        /// Removes duplicate artists by name, reassigning their detail entries.
        /// </summary>
        private void CleanupDuplicateArtists(Connection con)
        {
            // Finds names that occur more than once in tblartists. The grouping follows the
            // target's collation, so whether names differing only in case count as duplicates
            // depends on the database.
            var duplicateNames = new List<string>();
            using (var reader = ExecuteReader(
                "select count(artistname) as cnt, artistname from tblartists group by artistname having count(artistname) > 1", con))
            {
                while (reader.Read())
                    duplicateNames.Add(DbHelpers.GetDbString(reader, 1));
            }

            foreach (var name in duplicateNames)
            {
                var ids = new List<int>();
                var sql = "select artist_id from tblartists where artistname = @artistName";
                var nameParameters = new List<DatabaseParameter> { new("@artistName", name) };
                // The name is bound as a parameter, so quotes in an artist name do not alter the
                // statement.
                using (var reader = ExecuteReader(sql, con, nameParameters))
                {
                    while (reader.Read())
                        ids.Add(DbHelpers.GetDbInt(reader, 0));
                }

                if (ids.Count > 1)
                {
                    // The first ID returned is kept; the query has no ORDER BY, so which duplicate
                    // survives depends on the database's row order. Example: IDs 7, 12 and 30 keep
                    // 7, move the links of 12 and 30 to 7, then delete 12 and 30.
                    var keepId = ids[0];
                    for (var i = 1; i < ids.Count; i++)
                    {
                        sql = $"UPDATE tblArtist_x_detail SET artist_id={keepId} WHERE artist_id={ids[i]}";
                        ExecNonQueryUsingNewConnection(sql);
                    }
                    // Deletion starts only after all links have been moved to keepId. A failed
                    // delete is logged, and the loop still tries the remaining IDs.
                    for (var i = 1; i < ids.Count; i++)
                    {
                        sql = $"DELETE FROM tblArtists WHERE artist_id={ids[i]}";
                        try
                        {
                            ExecNonQueryUsingNewConnection(sql);
                        }
                        catch (Exception ex)
                        {
                            Log.Warning($"Could not delete duplicate artist ID {ids[i]}: {ex.Message}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates item types based on file extensions.
        /// </summary>
        private void UpdateItemTypes()
        {
            // Maps a file extension to the ItemType value written for matching rows. Rows whose
            // filename matches no extension keep their current ItemType.
            var mappings = new Dictionary<string, int>
            {
                { ".flac", 3 },
                { ".ogg", 2 },
                { ".wma", 5 },
                { ".m4a", 9 },
                { ".m4b", 9 },
                { ".m4p", 9 },
                { ".wav", 13 },
                { ".wave", 13 },
                { ".wv", 14 },
                { ".aac", 7 },
                { ".mp+", 4 },
                { ".ape", 6 },
                { ".mp3", 1 },
            };

            // PostgreSQL's ILIKE matches regardless of case. On other types LIKE follows the
            // column collation, so a filename ending in .MP3 may or may not match '%.mp3'.
            var likeOp = base.DatabaseType == DatabaseTypes.PostgreSQL ? "ILIKE" : "LIKE";
            foreach (var (extension, type) in mappings)
            {
                // '%' plus the extension matches only at the end of filename, so '%.wav' leaves
                // files ending in .wave alone. Each extension is a separate UPDATE on its own
                // connection.
                var sql = $"UPDATE tblDetail SET ItemType={type} WHERE filename {likeOp} '%{extension}'";
                ExecNonQueryUsingNewConnection(sql);
            }
        }

        /// <summary>
        /// Migrates autocorrect settings from legacy XML format.
        /// </summary>
        private void MigrateSettings()
        {
            // Reads the autocorrect template from the source database; ImportDatabase runs this
            // before any table import.
            var old = _importRepository.ExecuteScalarAsString(
                "SELECT TemplateData FROM tblTemplates WHERE TemplateType='autocorrect'");

            // With no stored template, the current settings are left untouched and nothing is
            // saved.
            if (string.IsNullOrEmpty(old))
                return;

            try
            {
                var doc = XDocument.Parse(old);
                // Each list is cleared just before it is refilled, so the migrated values replace
                // the current ones instead of being appended to them.
                _wordReplacerCapitalizerSettings.CustomCapitalizationList.Clear();

                // The ?? fallback applies only when Root is null; missing words-capitalization
                // elements simply yield no words.
                foreach (var el in doc.Root?.Elements("words-capitalization").Elements("word")
                                            ?? Enumerable.Empty<XElement>())
                    _wordReplacerCapitalizerSettings.CustomCapitalizationList.Add(el.Value);

                _wordReplacerCapitalizerSettings.WordReplacements.Clear();
                var replaceEls = doc.Root?.Element("replace-words")?.Elements("word");
                if (replaceEls is not null)
                {
                    foreach (var el in replaceEls)
                    {
                        // Each replace-words/word element is read by position: its first child
                        // node is the original and the following node the replacement. A word with
                        // any other shape makes the cast or Value throw, which the catch below
                        // swallows, ending the migration before SaveData.
                        var original = ((XElement)el.FirstNode).Value;
                        var replacement = ((XElement)el.FirstNode?.NextNode).Value;
                        _wordReplacerCapitalizerSettings.WordReplacements.Add(new Helium.Abstractions.Models.WordReplacement
                        {
                            Original = original,
                            Replacement = replacement,
                        });
                    }
                }

                // Only the first field element with name="custom-capitalization" is used, and its
                // text becomes one delimiter per character; for example " -(" gives a space, a
                // hyphen and a parenthesis.
                var delimEls = doc.Root?.Elements("field")
                    .Where(el => (string?)el.Attribute("name") == "custom-capitalization")
                    .ToList();
                if (delimEls is { Count: > 0 })
                    _wordReplacerCapitalizerSettings.Delimiters = delimEls.First().Value.ToCharArray();

                // Saving happens only when every part above has been read without an exception.
                _wordReplacerCapitalizerSettings.SaveData();
            }
            catch
            {
                // legacy settings migration failed, use defaults
            }
        }

        /// <summary>
        /// Updates album review for a given album.
        /// </summary>
        private void UpdateAlbumReview(int albumId, string data)
        {
            var sql = $"SELECT Album_ID FROM tblAlbumReview WHERE Album_ID={albumId}";
            var val = ExecuteScalar<object?>(sql);

            // This is an upsert: a null scalar or DBNull means there is no row for the album, so
            // an INSERT is chosen; otherwise an UPDATE.
            if (val is null || val is DBNull)
                sql = "INSERT INTO tblAlbumReview (AlbumReview, Album_ID) VALUES (@albumReview, @albumId)";
            else
                sql = "UPDATE tblAlbumReview SET AlbumReview=@albumReview WHERE Album_ID=@albumId";

            var parameters = new List<DatabaseParameter>
            {
                new("@albumReview", data),
                new("@albumId", albumId),
            };
            // Both statements use the same two named parameters, so one list serves either branch.
            ExecNonQueryUsingNewConnection(sql, parameters);
        }

        /// <summary>
        /// Imports album reviews from another database into the current one.
        /// </summary>
        public void ImportReviews(IConnectionData cd)
        {
            // Sets the same source fields as ImportDatabase, replacing any values left from an
            // earlier run.
            _importConnection = new Connection(cd, ConnectionProps);
            _importRepository = new RepositoryBase(_importConnection, Log, HeliumGlobal.Instance, 
                ConnectionProps, FromGenerator);

            // Name and artist are lower-cased once here; the match below also compares without
            // regard to case.
            var oldReviews = new List<ReviewHolder>();
            using (var reader = _importRepository.ExecuteReader(
                    "select tblalbums.albumname, tblalbums.albumartist, tblalbumreview.albumreview " +
                    "from tblalbums inner join tblalbumreview on tblalbumreview.Album_ID = tblalbums.Album_ID",
                    _importConnection))
            {
                while (reader.Read())
                {
                    oldReviews.Add(new ReviewHolder
                    {
                        AlbumName = DbHelpers.GetDbString(reader, 0).ToLowerInvariant(),
                        AlbumArtist = DbHelpers.GetDbString(reader, 1).ToLowerInvariant(),
                        AlbumReview = DbHelpers.GetDbString(reader, 2),
                    });
                }
            }

            // Keyed by target album ID, so each target album gets at most one review.
            var newReviews = new Dictionary<int, string>();
            using (var con = GetConnection)
            {
                using (var reader = ExecuteReader(
                    "SELECT tblalbums.albumname, tblalbums.albumartist, tblalbums.Album_ID FROM tblalbums", con))
                {
                    while (reader.Read())
                    {
                        var album = DbHelpers.GetDbString(reader, 0);
                        var artist = DbHelpers.GetDbString(reader, 1);
                        var albumId = DbHelpers.GetDbInt(reader, 2);

                        // A linear search over all source reviews for each target album; the first
                        // source review with the same name and artist wins when several match.
                        var match = oldReviews.FirstOrDefault(x =>
                            x.AlbumName.Equals(album, StringComparison.InvariantCultureIgnoreCase)
                            && x.AlbumArtist.Equals(artist, StringComparison.InvariantCultureIgnoreCase));

                        if (match != null)
                            newReviews[albumId] = match.AlbumReview;
                    }
                }
            }

            // The upserts run after the target reader and connection have been disposed, each on
            // its own connection.
            foreach (var (albumId, review) in newReviews)
                UpdateAlbumReview(albumId, review);
        }

        /// <summary>
        /// Main import method - orchestrates the full database import process.
        /// </summary>
        public void ImportDatabase(IConnectionData cd, bool isHelium13OrNewer)
        {
            // Covers the whole import; the elapsed time is logged only when the run reaches the
            // end of the try block.
            var stopwatch = Stopwatch.StartNew();

            // Created before the try, so the finally block disposes it whatever fails afterwards,
            // including the connect call.
            _importConnection = new Connection(cd, ConnectionProps);
            try
            {
                _importRepository = new RepositoryBase(_importConnection, Log, HeliumGlobal.Instance, 
                    ConnectionProps, FromGenerator);
                _importConnection.ConnectToDatabase();

                // Settings are migrated before any table data, so they are already saved if a
                // later table fails.
                if (_wordReplacerCapitalizerSettings is not null)
                    MigrateSettings();

                // Timeouts are set per side: this check uses the active target type, the next one
                // uses the source connection's type.
                if (HeliumGlobal.Instance.ActiveDatabaseType == DatabaseTypes.MySQL)
                    SetMySqlTimeouts();

                if (_importConnection.DatabaseType == DatabaseTypes.MySQL)
                    SetMySqlTimeoutsForImport();

                // The target is put into SIMPLE recovery before any insert and set back to FULL
                // after the last post-processing step.
                if (IsSqlServer)
                    ExecNonQueryUsingNewConnection(
                        $"ALTER DATABASE [{Connection.DatabaseName}] SET RECOVERY SIMPLE;", false);

                // Read before any table is imported; only the tblArtists_x_album step depends on
                // it.
                var importDbVer = GetDbVersionForImportDb();

                using (var con = GetConnection)
                {
                    // Each AdvanceStep in this block moves progress by one step, and the 36 calls
                    // match TotalSteps.
                    _currentStep = 0;
                    AdvanceStep(); // Step 0 → 1
                    PrepareUsersImport(con);
                    // tblUser is imported by this explicit call rather than through
                    // ImportSteps[0]; Avatar is selected but dropped from the INSERT by
                    // BlacklistedColumns.
                    ImportTable(con, "tblUser",
                        "SELECT User_Id, VisualName, UserName, UserPassword, DefaultUser, Avatar FROM tblUser",
                        "SELECT user_id, visualname, username, userpassword, defaultuser, avatar FROM tblUser WHERE User_ID = -1",
                        false);
                    // After each table, a MySQL target gets an explicit commit through
                    // ForceCommit; on other types these calls do nothing.
                    ForceCommit(con);
                    Log.Info("Imported Users");

                    // tblUserGroup, tblUserMap
                    foreach (var step in ImportSteps.Skip(1).Take(2))
                    {
                        AdvanceStep();
                        ImportTable(con, step.TableName, step.SourceSql, step.TargetSchemaSql, step.SkipAutoIncDisabling);
                        ForceCommit(con);
                        Log.Info($"Imported {step.LogName}");
                    }

                    // commit boundary
                    AdvanceStep();
                    // This step only advances progress and commits; no table is imported in it.
                    ForceCommit(con);

                    // tblCountries, tblGenres
                    foreach (var step in ImportSteps.Skip(3).Take(2))
                    {
                        AdvanceStep();
                        ImportTable(con, step.TableName, step.SourceSql, step.TargetSchemaSql, step.SkipAutoIncDisabling);
                        ForceCommit(con);
                        Log.Info($"Imported {step.LogName}");
                    }

                    // tblPlaylistFolders
                    AdvanceStep();
                    ImportTable(con, "tblPlaylistFolders",
                        "SELECT Folder_Id, Folder_name, Folder_Parent_id, User_Id FROM tblPlaylistFolders",
                        "SELECT Folder_Id, Folder_name, Folder_Parent_id, User_Id FROM tblPlaylistFolders WHERE Folder_Id = -1",
                        false);
                    ForceCommit(con);
                    Log.Info("Imported PlaylistFolders");

                    // Playlists
                    AdvanceStep();
                    ImportPlaylists(con);
                    ForceCommit(con);
                    Log.Info("Imported Playlists");

                    // Labels, Artists, ArtistRatings, Albums
                    AdvanceStep();
                    ImportTable(con, "tbllabels",
                        "SELECT Label_id, Country_id, LabelName, Profile, LabelUrl, LabelPicturePath, " +
                        "ContactInfo, Formed, Disbanded, ParentLabel FROM tblLabels",
                        "SELECT Label_id, Country_id, LabelName, Profile, LabelUrl, LabelPicturePath, " +
                        "ContactInfo, Formed, Disbanded, ParentLabel FROM tblLabels WHERE label_id=-1",
                        false);
                    ForceCommit(con);
                    Log.Info("Imported Labels");

                    // Indexes 7, 8 and 9: tblartists, tblartistrating and tblalbums.
                    foreach (var step in ImportSteps.Skip(7).Take(3))
                    {
                        AdvanceStep();
                        ImportTable(con, step.TableName, step.SourceSql, step.TargetSchemaSql, step.SkipAutoIncDisabling);
                        ForceCommit(con);
                        Log.Info($"Imported {step.LogName}");
                    }

                    // Album reviews get no progress step of their own and can fail without
                    // stopping the import.
                    ImportAlbumReviews(con);
                    ForceCommit(con);
                    Log.Info("Imported AlbumReviews");

                    // AlbumRatings
                    AdvanceStep();
                    ImportTable(con, "tblalbumrating",
                        "SELECT * FROM tblAlbumRating",
                        "SELECT * FROM tblAlbumRating WHERE AlbumRating_ID = -1",
                        false);
                    ForceCommit(con);
                    Log.Info("Imported AlbumRatings");

                    // commit boundary — Detail follows as a separate step
                    AdvanceStep();
                    ForceCommit(con);

                    // Detail
                    AdvanceStep();
                    // tblDetail is imported before the tables whose source queries join on
                    // tbldetail.detail_id.
                    ImportTable(con, "tblDetail",
                        "SELECT * FROM tblDetail",
                        "SELECT * FROM tblDetail WHERE Detail_ID=-1",
                        false);
                    ForceCommit(con);
                    Log.Info("Imported Detail");

                    // The target timeouts are set again before the remaining, mostly detail-linked
                    // tables.
                    if (HeliumGlobal.Instance.ActiveDatabaseType == DatabaseTypes.MySQL)
                        SetMySqlTimeouts();

                    // tblRating through tblSmpFolders
                    foreach (var step in ImportSteps.Skip(12).Take(11))
                    {
                        // Indexes 12 through 22, from tblrating to tblSmpFolders: eleven steps.
                        AdvanceStep();
                        ImportTable(con, step.TableName, step.SourceSql, step.TargetSchemaSql, step.SkipAutoIncDisabling);
                        ForceCommit(con);
                        Log.Info($"Imported {step.LogName}");
                    }

                    // remaining tables
                    foreach (var step in ImportSteps.Skip(23))
                    {
                        // Indexes 23 through 27: tblSmps, tblAlbumCollections,
                        // tblAlbumCollections_x_Albums, tblVolumes and tblvolume_x_detail.
                        AdvanceStep();
                        ImportTable(con, step.TableName, step.SourceSql, step.TargetSchemaSql, step.SkipAutoIncDisabling);
                        ForceCommit(con);
                        Log.Info($"Imported {step.LogName}");
                    }

                    AdvanceStep(); // Artists_x_Album step
                    // The step is counted even when the table is skipped, so the step total stays
                    // at 36. A source version of 12.04 skips this table; 12.05 or higher imports
                    // it.
                    if (importDbVer >= 12.05)
                    {
                        // true skips the auto-increment handling, and the name is in
                        // NonIdentityTables, so SQL Server gets no IDENTITY_INSERT either.
                        ImportTable(con, "tblArtists_x_album",
                            "SELECT artist_id, Album_ID, command, ordernumber FROM tblArtists_x_album",
                            "SELECT artist_id, Album_ID, command, ordernumber FROM tblArtists_x_album WHERE artist_id=-1",
                            true);
                        ForceCommit(con);
                        Log.Info("Imported Artists_x_Album");
                    }

                    AdvanceStep(); // Post-processing
                    // Post-processing runs on the target after all tables are in; both subtrack
                    // passes read tblDetail, and this one also reads tblArtist_x_Detail.
                    CorrectArtistsWithSubtracks(con);
                    ForceCommit(con);

                    AdvanceStep();
                    CorrectSubtrackLengths(con);
                    ForceCommit(con);

                    AdvanceStep();
                    try
                    {
                        // Only this pass is wrapped in a try: a failure is logged, and the
                        // remaining passes still run.
                        RemoveOrphanedAlbums(con);
                        ForceCommit(con);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning($"Error during RemoveOrphanedAlbums: {ex.Message}");
                    }

                    AdvanceStep();
                    UpdateItemTypes();
                    ForceCommit(con);

                    // Duplicate cleanup runs only for MySQL or SQL Server targets and has no
                    // progress step of its own.
                    if (IsMySql || IsSqlServer)
                    {
                        CleanupDuplicateArtists(con);
                        ForceCommit(con);
                    }

                    // Full recovery is restored on the same connection once every pass has
                    // finished.
                    if (IsSqlServer)
                        ExecuteNonQueryUsingSpecificCon(
                            $"ALTER DATABASE [{Connection.DatabaseName}] SET RECOVERY FULL;", 
                            con.DatabaseConnection, 
                            DatabaseTypes.Undefined);
                }

                Log.Info($"Database import completed in {stopwatch.ElapsedMilliseconds}ms");
                stopwatch.Stop();
            }
            finally
            {
                // Disposes the source connection whether the import finished or threw.
                _importConnection?.Dispose();
            }
        }

        /// <summary>
        /// Holder class for album reviews when importing between databases.
        /// </summary>
        private class ReviewHolder
        {
            /// <summary>
            /// Init-only; ImportReviews builds each instance with an object initializer and never
            /// changes it afterwards.
            /// </summary>
            public string AlbumName { get; init; } = default!;
            public string AlbumArtist { get; init; } = default!;
            public string AlbumReview { get; init; } = default!;
        }
    }
}
