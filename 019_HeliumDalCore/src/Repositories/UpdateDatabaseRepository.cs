/*
 * Writes music-library update data through one shared connection: user ratings, external ids of
 * one type, genre and label names with their links to detail records, and the values of one
 * subtrack row in a DataTable. Genre and label imports run in three passes. First, names the
 * repository lists lack are collected; then those rows are created and their ids cached; finally
 * every name is resolved to an id and one cross-reference row is inserted per detail and name.
 * Ratings go through a provider-specific command picked from the connection's database type, while
 * ids and cross-references use helpers inherited from the base class. The Async methods do their
 * work synchronously and return an already completed task.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
namespace Helium.Dal.Core.Repositories
{
    /// <summary>
    /// Implements both interfaces named IUpdateDatabaseRepository plus the subtrack row setter, so
    /// one instance serves the callers of each; all database work runs on the Connection given to
    /// the base constructor.
    /// </summary>
    public class UpdateDatabaseRepository : RepositoryBase, IUpdateDatabaseRepository, Helium.Dal.Core.Abstractions.Interfaces.IUpdateDatabaseRepository, Helium.Dal.Core.Types.IGenericSubtrackDataSetter
    {
        /// <summary>
        /// Used only by SetGenericSubtrackData, which hands it each text value together with the
        /// MaxLength of its DataTable column.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers _databaseHelpers;
        /// <summary>
        /// Holds the known genre names and ids; CreateGenreEntries both reads and extends it, and
        /// ResetGenreManager repopulates it.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IGenreRepository _genreRepository;
        /// <summary>
        /// Holds the known label names and ids; CreateLabelEntries both reads and extends it, and
        /// ResetLabelManager repopulates it.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.ILabelRepository _labelRepository;

        public UpdateDatabaseRepository(IConnection connection, IImLog log, Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers databaseHelpers,
            Helium.Dal.Core.Abstractions.Interfaces.IGenreRepository genreRepository, Helium.Dal.Core.Abstractions.Interfaces.ILabelRepository labelRepository, IExtendedLogging extendedLogging)
            : base(connection, log, extendedLogging)
        {
            _databaseHelpers = databaseHelpers;
            _genreRepository = genreRepository;
            _labelRepository = labelRepository;

            // Opens the connection only when it is Closed, so later commands can run without
            // opening it themselves; any other state is left as it is.
            if (connection.DatabaseConnection.State == ConnectionState.Closed)
                connection.DatabaseConnection.Open();
        }

        public void ResetGenreManager()
        {
            _genreRepository.Populate();
        }

        public void ResetLabelManager()
        {
            // Blocks until the asynchronous populate finishes; GetResult rethrows a failure as the
            // original exception rather than wrapped in an AggregateException.
            _labelRepository.PopulateAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// The work runs on the caller's thread before the task is returned; because the method is
        /// not async, an exception escapes the call itself instead of arriving as a faulted task.
        /// The other Async methods below follow the same pattern.
        /// </summary>
        public Task ResetGenreManagerAsync()
        {
            ResetGenreManager();
            return Task.CompletedTask;
        }

        public Task ResetLabelManagerAsync()
        {
            ResetLabelManager();
            return Task.CompletedTask;
        }

        public Task AddRatingsAsync(List<DetailRatingItem> detailRatingList)
        {
            AddRatings(detailRatingList);
            return Task.CompletedTask;
        }

        public Task CreateGenreEntriesAsync(List<DetailGenreItem> genreDetailList)
        {
            CreateGenreEntries(genreDetailList);
            return Task.CompletedTask;
        }

        public Task CreateLabelEntriesAsync(List<DetailLabelItem> labelDetailList)
        {
            CreateLabelEntries(labelDetailList);
            return Task.CompletedTask;
        }

        public Task AddIdsGenericAsync(Dictionary<int, string> dict, int idType, int step, bool delete = false)
        {
            AddIdsGeneric(dict, idType, step, delete);
            return Task.CompletedTask;
        }

        public void AddRatings(List<DetailRatingItem> detailRatingList)
        {
            // Every rating becomes one row; the same command text is reused for each item with
            // fresh parameter values.
            const string sql = "INSERT INTO tblRating (detail_id, user_id, rating ) VALUES (@detailId,@userId,@rating)";
            DbCommand cmd = null;

            // The command type must match the concrete connection, so it is chosen once before the
            // loop from Connection.DatabaseType; a connection of another type would fail the cast
            // here.
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    cmd = new SqlCeCommand(sql, (SqlCeConnection)Connection.DatabaseConnection);
                    break;

                case DatabaseTypes.SQLServer:
                    cmd = new SqlCommand(sql, (SqlConnection)Connection.DatabaseConnection);
                    // Only the SQL Server command gets the TIMEOUT_VALUE command timeout; the
                    // other providers keep their default.
                    cmd.CommandTimeout = TIMEOUT_VALUE;
                    break;

                case DatabaseTypes.MySQL:
                    cmd = new MySqlConnector.MySqlCommand(sql, (MySqlConnector.MySqlConnection)Connection.DatabaseConnection);
                    break;

                default:
                    // SQLite and PostgreSQL: the provider's own command on the shared connection.
                    cmd = ((DbConnection)Connection.DatabaseConnection).CreateCommand();
                    cmd.CommandText = sql;
                    break;
            }

            // ToArray takes a snapshot, so the loop walks a copy of the list's current items.
            // Parameters are cleared first because the command object is shared across iterations
            // and adding the same names again would duplicate them.
            foreach (var objectItem in detailRatingList.ToArray())
            {
                cmd.Parameters.Clear();

                switch (Connection.DatabaseType)
                {
                    case DatabaseTypes.SQLServerCompact:
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@detailId", objectItem.DetailId);
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@userId", objectItem.UserId);
                        // A rating of zero or below is stored as NULL: Rating 0 or -1 writes NULL,
                        // Rating 4 writes 4. Each provider branch repeats this rule.
                        if (objectItem.Rating <= 0)
                            ((SqlCeCommand)cmd).Parameters.AddWithValue("@rating", DBNull.Value);
                        else
                            ((SqlCeCommand)cmd).Parameters.AddWithValue("@rating", objectItem.Rating);
                        break;

                    case DatabaseTypes.SQLServer:
                        ((SqlCommand)cmd).Parameters.AddWithValue("@detailId", objectItem.DetailId);
                        ((SqlCommand)cmd).Parameters.AddWithValue("@userId", objectItem.UserId);
                        if (objectItem.Rating <= 0)
                            ((SqlCommand)cmd).Parameters.AddWithValue("@rating", DBNull.Value);
                        else
                            ((SqlCommand)cmd).Parameters.AddWithValue("@rating", objectItem.Rating);
                        break;

                    case DatabaseTypes.MySQL:
                        ((MySqlConnector.MySqlCommand)cmd).Parameters.AddWithValue("@detailId", objectItem.DetailId);
                        ((MySqlConnector.MySqlCommand)cmd).Parameters.AddWithValue("@userId", objectItem.UserId);
                        if (objectItem.Rating <= 0)
                            ((MySqlConnector.MySqlCommand)cmd).Parameters.AddWithValue("@rating", DBNull.Value);
                        else
                            ((MySqlConnector.MySqlCommand)cmd).Parameters.AddWithValue("@rating", objectItem.Rating);
                        break;

                    default:
                        // Providers without a dedicated branch get their parameters through
                        // AddParameters, which is also told the database type.
                        cmd.AddParameters(new List<DatabaseParameter>
                        {
                            new DatabaseParameter("@detailId", objectItem.DetailId),
                            new DatabaseParameter("@userId", objectItem.UserId),
                            new DatabaseParameter("@rating", objectItem.Rating <= 0 ? DBNull.Value : objectItem.Rating)
                        }, Connection.DatabaseType);
                        break;
                }

                // Each insert is attempted on its own; an exception is swallowed so the rest of
                // the list is still processed, and the caller gets no sign of which rows failed.
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    // Possibly does not have rights to record a rating.
                }
            }
        }

        /// <summary>
        /// Stores external ids (tblID) for references: dict maps reference id to id. With delete,
        /// the stored ids of that type are dropped first, step references per statement.
        /// </summary>
        public void AddIdsGeneric(Dictionary<int, string> dict, int idType, int step, bool delete = false)
        {
            // Dictionary keys are unique, so each reference id is dropped and inserted at most
            // once per call.
            var references = dict.Keys.ToList();
            if (delete)
            {
                // Deletes in groups of step references, each group joined with commas into one
                // DropIds statement; for 5 references and step 2 the groups are {r1,r2}, {r3,r4}
                // and {r5}, giving three statements. Every key is dropped, including keys whose
                // value is empty.
                for (var i = 0; i < references.Count; i += step)
                {
                    var batch = references.Skip(i).Take(step);
                    ExecNonQuery(Helium.Dal.Core.Repositories.Sql.UpdateDatabaseSqlRepository.DropIds(string.Join(",", batch)),
                        new List<DatabaseParameter> { new DatabaseParameter("@idtype", idType) });
                }
            }

            // Inserts run only after all deletes, so with delete set the old ids of this type for
            // these references are gone before new ones are written.
            foreach (var reference in references)
            {
                // A null or empty id is skipped, so such a reference is left with no stored id
                // when delete is set, and untouched otherwise.
                if (string.IsNullOrEmpty(dict[reference]))
                    continue;

                ExecNonQuery(Helium.Dal.Core.Repositories.Sql.UpdateDatabaseSqlRepository.CreateId(), new List<DatabaseParameter>
                {
                    new DatabaseParameter("@idtype", idType),
                    new DatabaseParameter("@id", dict[reference]),
                    new DatabaseParameter("@referenceid", reference)
                });
            }
        }

        private void addToGenreXDetail(int genreId, int detailId)
        {
            // The two integers fill the {0} and {1} placeholders of SQL_ADD_CROSS_GENRE; a failure
            // propagates to the caller, where CreateGenreEntries logs it per row.
            string sql = string.Format(Sql.SQL_ADD_CROSS_GENRE, genreId, detailId);
            ExecuteNonQuery(sql);
        }

        public void CreateGenreEntries(List<DetailGenreItem> genreDetailList)
        {
            var genreNames = new List<string>();
            // genreList is extended below as names are queued, which keeps the same new name from
            // being queued twice within one call.
            List<string> genreList = _genreRepository.GetGenreList;

            // First create any missing records for all known genres.
            foreach (var item in genreDetailList.ToList())
            {
                string genre = item.Genre.Trim();

                // A value holding ';' is treated as several genres: "Rock; Pop " splits into
                // "Rock" and "Pop" after trimming. A trailing ';' leaves an empty value that goes
                // through the same check.
                if (genre.IndexOf(';') != -1)
                {
                    // It is a multivalue string
                    List<string> genreValues = genre.Split(';').ToList();
                    foreach (string genrevalue in genreValues)
                    {
                        string genreValue = genrevalue.Trim();
                        // The comparison ignores case under the invariant culture, so "rock" is
                        // not queued when "Rock" is already known.
                        if (!genreList.Contains(genreValue, StringComparer.InvariantCultureIgnoreCase))
                        {
                            genreNames.Add(genreValue);
                            genreList.Add(genreValue);
                        }
                    }
                }
                else
                {
                    if (!genreList.Contains(genre, StringComparer.InvariantCultureIgnoreCase))
                    {
                        genreNames.Add(genre);
                        genreList.Add(genre);
                    }
                }
            }

            // Create the missing genres
            foreach (var name in genreNames)
            {
                string genre = name.Trim();
                // A name longer than 255 characters keeps its first 255; that truncated text is
                // both created and cached.
                if (genre.Length > 255)
                    genre = genre.Substring(0, 255); // Shorten to fit size in database.

                // Creates the row on the shared connection and records the new id in the
                // repository cache, so the lookups in the next pass can find it.
                int genreId = _genreRepository.CreateGenre(genre, Connection.DatabaseConnection);
                _genreRepository.AddToCache(genre, genreId);
            }

            // Then add the missing crossreference records between genres and details.
            var items = new List<DoubleIntItem>();
            // Every name of every item is resolved to an id, whether already known or just
            // created, giving one genre-detail pair per name; an item with "Rock;Pop" and detail 7
            // yields two pairs.
            foreach (var item in genreDetailList.ToList())
            {
                string genreString = item.Genre.Trim();

                if (genreString.IndexOf(';') != -1)
                {
                    List<string> genreValues = genreString.Split(';').ToList();
                    foreach (string genreValue in genreValues)
                    {
                        int currentGenreId = _genreRepository.GetGenreId(genreValue.Trim(), Connection.DatabaseConnection);
                        var doubleIntItem = new DoubleIntItem
                        {
                            Value1 = currentGenreId,
                            Value2 = item.DetailId
                        };
                        items.Add(doubleIntItem);
                    }
                }
                else
                {
                    int currentGenreId = _genreRepository.GetGenreId(genreString.Trim(), Connection.DatabaseConnection);
                    var doubleIntItem = new DoubleIntItem
                    {
                        Value1 = currentGenreId,
                        Value2 = item.DetailId
                    };
                    items.Add(doubleIntItem);
                }
            }

            // iterator counts processed pairs and is passed with the total to the progress
            // updater.
            int iterator = 0;
            Log.Debug("Create genres");
            foreach (var item in items)
            {
                // Progress and cancellation are checked only when a ProgressUpdater is set; a
                // requested cancellation stops the loop by throwing, and cross-references already
                // inserted stay in place.
                if (ProgressUpdater != null)
                {
                    ProgressUpdater.UpdateUiMultipleSteps(iterator, items.Count, 5);
                    Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                }

                // A failed insert is logged with both ids, and the loop continues with the next
                // pair.
                try
                {
                    addToGenreXDetail(item.Value1, item.Value2);
                }
                catch
                {
                    Log.Error("Error creating genre: " + item.Value1 + " i2: " + item.Value2);
                }
                iterator++;
            }
        }

        private void addToLabelXDetail(int labelId, int detailId)
        {
            string sql = string.Format(Sql.SQL_ADD_CROSS_LABEL, labelId, detailId);
            // Unlike the genre helper, this one catches and logs its own failure together with the
            // full SQL text, so CreateLabelEntries never sees an insert error.
            try
            {
                ExecuteNonQuery(sql);
            }
            catch
            {
                Log.Error("Error: addToLabelXDetail: " + sql);
            }
        }

        public void CreateLabelEntries(List<DetailLabelItem> labelDetailList)
        {
            var labelNames = new List<string>();
            // Same three-pass scheme as CreateGenreEntries: labelList grows as names are queued,
            // so each new name is created once per call.
            List<string> labelList = _labelRepository.GetLabelList;

            // First create any missing label records for all known labels.
            foreach (var item in labelDetailList)
            {
                string label = item.Label.Trim();

                if (label.IndexOf(';') != -1)
                {
                    // It is a multivalue string
                    List<string> labelValues = label.Split(';').ToList();
                    foreach (string labelvalue in labelValues)
                    {
                        string labelValue = labelvalue.Trim();
                        if (!labelList.Contains(labelValue, StringComparer.InvariantCultureIgnoreCase))
                        {
                            labelNames.Add(labelValue);
                            labelList.Add(labelValue);
                        }
                    }
                }
                else
                {
                    if (!labelList.Contains(label, StringComparer.InvariantCultureIgnoreCase))
                    {
                        labelNames.Add(label);
                        labelList.Add(label);
                    }
                }
            }

            // Create the missing labels
            foreach (var name in labelNames)
            {
                string label = name.Trim();
                if (label.Length > 255)
                    label = label.Substring(0, 255); // Shorten to fit size in database.

                // Creates the label and caches its id, so GetLabelId can resolve it in the next
                // pass.
                int labelId = _labelRepository.CreateLabel(label, Connection.DatabaseConnection);
                _labelRepository.AddToCache(name, labelId);
            }

            // Then add the missing crossreference records between labels and details.
            var items = new List<DoubleIntItem>();
            foreach (var item in labelDetailList)
            {
                // The raw Label is split here, and each part, or the single value, is trimmed
                // before lookup, so " EMI " resolves as "EMI".
                string labelString = item.Label;

                if (labelString.IndexOf(';') != -1)
                {
                    List<string> labelValues = labelString.Split(';').ToList();
                    foreach (string labelvalue in labelValues)
                    {
                        int currentLabelId = _labelRepository.GetLabelId(labelvalue.Trim(), Connection.DatabaseConnection);
                        var doubleIntItem = new DoubleIntItem
                        {
                            Value1 = currentLabelId,
                            Value2 = item.DetailId
                        };
                        items.Add(doubleIntItem);
                    }
                }
                else
                {
                    int currentLabelId = _labelRepository.GetLabelId(labelString.Trim(), Connection.DatabaseConnection);
                    var doubleIntItem = new DoubleIntItem
                    {
                        Value1 = currentLabelId,
                        Value2 = item.DetailId
                    };
                    items.Add(doubleIntItem);
                }
            }

            // Progress is reported with step 6 where the genre loop uses 5; otherwise the loop
            // mirrors the genre one.
            int iterator = 0;
            foreach (var item in items)
            {
                if (ProgressUpdater != null)
                {
                    ProgressUpdater.UpdateUiMultipleSteps(iterator, items.Count, 6);
                    Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                }
                addToLabelXDetail(item.Value1, item.Value2);
                iterator++;
            }
        }

        /// <summary>
        /// Fills one DataTable row for a subtrack from the track's tags, falling back to file-level
        /// values where the track has none.
        /// </summary>
        public void SetGenericSubtrackData(DataRow row, IIMAudioFile audioFile, ISubtrack track, int iterator,
            DataTable dataTable, int totalTracks, int detailId, int totalArtists, string album, int offset,
            int albumId, IIMAudioFile parentFile)
        {
            // File-level values come from parentFile when one is given, otherwise from audioFile;
            // CurrentTrack always comes from audioFile.
            IIMAudioFile currentFile = audioFile;
            if (parentFile != null)
                currentFile = parentFile;

            // Every text value goes through FixedString along with the MaxLength of its target
            // column, and all values are written by position, so the DataTable's column order must
            // match these indexes.
            string artist = _databaseHelpers.FixedString(track.Artist, dataTable.Columns[2].MaxLength);

            // Insert row data
            row[0] = iterator + 1; // Track id
            row[1] = totalTracks; // Totaltracks
            row[2] = artist; // Artist
            row[3] = _databaseHelpers.FixedString(track.Title, dataTable.Columns[3].MaxLength);  // Title
            row[4] = _databaseHelpers.FixedString(track.Remix, dataTable.Columns[4].MaxLength); // Remix
            row[5] = _databaseHelpers.FixedString(track.Subtitle, dataTable.Columns[5].MaxLength); // Subtitle
            // A ReleaseYear of 0 or less falls back to the year of the file's ReleaseDate.
            if (track.ReleaseYear > 0)
                row[6] = track.ReleaseYear; // ReleaseYear
            else
                row[6] = currentFile.ReleaseDate.Year; // ReleaseYear

            // TryParse leaves bpm at 0 when parsing fails. A track Bpm of "128" gives 128, while
            // "" or "fast" falls back to the file's Bpm, and 0 is stored if that also fails.
            int bpm;
            int.TryParse(track.Bpm, out bpm);
            if (!(bpm > 0))
                int.TryParse(currentFile.Bpm, out bpm);
            row[7] = bpm; // Bpm

            row[8] = track.SongLength; // Playlength
            row[9] = _databaseHelpers.FixedString(track.Genre, dataTable.Columns[9].MaxLength);  // Genre
            row[10] = _databaseHelpers.FixedString(track.Mood, dataTable.Columns[10].MaxLength); // Mood
            row[11] = _databaseHelpers.FixedString(track.Preference, dataTable.Columns[11].MaxLength); // Preference
            row[12] = _databaseHelpers.FixedString(track.Situation, dataTable.Columns[12].MaxLength); // Situation
            row[13] = _databaseHelpers.FixedString(track.Tempo, dataTable.Columns[13].MaxLength); // Tempo
            row[14] = _databaseHelpers.FixedString(track.Lyricist, dataTable.Columns[14].MaxLength); // Lyricist
            row[15] = _databaseHelpers.FixedString(track.Composer, dataTable.Columns[15].MaxLength); // Composer

            string bandorch = track.BandOrchestra;

            // A null or empty track BandOrchestra falls back to the file's value.
            if (string.IsNullOrEmpty(bandorch))
                bandorch = currentFile.BandOrchestra;
            row[16] = _databaseHelpers.FixedString(bandorch, dataTable.Columns[16].MaxLength); // Bandorchestra

            row[17] = _databaseHelpers.FixedString(track.Conductor, dataTable.Columns[17].MaxLength); // Conductor
            row[18] = currentFile.CurrentCd; // CurrentCd
            row[19] = currentFile.TotalCds; // TotalCds
            row[20] = track.Obscure; // Obscure
            row[21] = detailId; // Detail_ID

            // Like ReleaseYear, a RecordingYear of 0 or less falls back to the year of the file's
            // RecordingDate.
            if (track.RecordingYear > 0)
                row[22] = track.RecordingYear; // RecordingYear
            else
                row[22] = currentFile.RecordingDate.Year; // RecordingYear

            row[23] = totalArtists; // TotalArtists
            row[25] = _databaseHelpers.FixedString(album, dataTable.Columns[25].MaxLength); // Album
            row[26] = _databaseHelpers.FixedString(
                Path.GetDirectoryName(currentFile.ActiveFileName), dataTable.Columns[26].MaxLength); // Folder
            row[27] = _databaseHelpers.FixedString(
                Path.GetFileName(currentFile.ActiveFileName), dataTable.Columns[27].MaxLength); // Filename
            row[28] = offset; // Offset
            row[29] = audioFile.CurrentTrack; // CurrentTrack
            row[30] = _databaseHelpers.FixedString(currentFile.AlbumArtist, dataTable.Columns[30].MaxLength); // Albumartist

            // Tak files skip the VBR, bitrate and sample rate columns, which keep whatever value
            // the row already held.
            if (currentFile.ActiveFileType != AudioFileTypes.Tak)
            {
                if (currentFile.GetAudioProperties.IsVbr)
                    row[31] = 1;  // VBR
                else
                    row[31] = 0;  // VBR

                row[32] = currentFile.GetAudioProperties.Bitrate; // Bitrate
                row[33] = currentFile.GetAudioProperties.SampleRate; // Samplerate
            }

            // CopyVerificationFailed starts as 0 for every row filled here.
            row[34] = 0; // CopyVerificationFailed
            row[35] = _databaseHelpers.FixedString(currentFile.Copyright, dataTable.Columns[35].MaxLength); // Copyright
            row[36] = _databaseHelpers.FixedString(currentFile.Media, dataTable.Columns[36].MaxLength); // Media
            row[37] = _databaseHelpers.FixedString(currentFile.ProducedNotice, dataTable.Columns[37].MaxLength); // ProducedNotice
            row[38] = _databaseHelpers.FixedString(currentFile.Publisher, dataTable.Columns[38].MaxLength); // Publisher
            row[39] = _databaseHelpers.FixedString(currentFile.AlbumSubtitle, dataTable.Columns[39].MaxLength); // AlbumSubtitle
            row[40] = _databaseHelpers.FixedString(currentFile.CatalogNumber, dataTable.Columns[40].MaxLength); // CatalogNumber
            row[41] = _databaseHelpers.FixedString(currentFile.Albumversion, dataTable.Columns[41].MaxLength); // Albumversion
            row[42] = _databaseHelpers.FixedString(currentFile.EncodedBy, dataTable.Columns[42].MaxLength); // EncodedBy
            row[43] = _databaseHelpers.FixedString(currentFile.SoftwareSettings, dataTable.Columns[43].MaxLength);  // Software
            // DateTime.Now records local time, not UTC.
            row[44] = DateTime.Now; // AddedToDb

            row[45] = _databaseHelpers.FixedString(track.TitleSortOrder, dataTable.Columns[45].MaxLength); // TitleSortOrder
            row[46] = _databaseHelpers.FixedString(track.ArtistSortOrder, dataTable.Columns[46].MaxLength); // ArtistSortOrder
            row[47] = _databaseHelpers.FixedString(track.AlbumArtistSortOrder, dataTable.Columns[47].MaxLength); // AlbumArtistSortOrder
            row[48] = _databaseHelpers.FixedString(track.AlbumSortOrder, dataTable.Columns[48].MaxLength); // AlbumSortOrder
            // Gains come from parentFile when present, the same choice that was made for
            // currentFile.
            row[49] = (parentFile != null ? parentFile.TrackGain : audioFile.TrackGain);
            row[50] = (parentFile != null ? parentFile.AlbumGain : audioFile.AlbumGain);

            // Album_ID is written only for a real album id; with albumId -1, column 24 keeps its
            // previous value.
            if (albumId != -1)
                row[24] = albumId; // Album_ID

            offset += track.SongLength;
        }

        /// <summary>
        /// Format templates for the cross-reference inserts; {0} takes the label or genre id and
        /// {1} the detail id.
        /// </summary>
        internal class Sql
        {
            public static string SQL_ADD_CROSS_LABEL = "INSERT INTO tblLabels_x_Detail (Label_ID, Detail_ID) VALUES ({0}, {1})";
            public static string SQL_ADD_CROSS_GENRE = "INSERT INTO tblGenre_x_Detail (Genre_ID, Detail_ID) VALUES ({0}, {1})";
        }
    }
}
