/*
 * Implements the app-side track data contract on top of TrackViewRepository's other members.
 * Writes and lookups build their parameter lists through Params and run statements taken from
 * TrackViewSqlRepository, and readers are mapped by column position into HeliumTrack, volume,
 * extra-data or id-map shapes. Some members add their own steps around the older calls, such as
 * RemoveTracksOpt collecting what a removal took with it. The rest wrap synchronous members in
 * tasks that are already finished, so their work runs on the calling thread before the task is
 * handed back.
 */
namespace Helium.Dal.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;
    using BrateRix.Abstractions.Entities.Enums;
    using Helium.Abstractions.Types;
    using Helium.App.Dal.Interfaces;
    using Helium.App.Dal.Repositories.Sql;
    using Helium.App.Models;
    using Helium.App.Models.Helpers;
    using Helium.App.Models.Types;
    using Helium.Dal.Core;
    using Helium.Dal.Core.Types;
    using Helium.Models;
    using AppTrackViewDal = Helium.App.Dal.Interfaces.ITrackViewDal;

    /// <summary>
    /// The newer track-view contract (Helium.App.Dal.Interfaces.ITrackViewDal) over this repository: the members
    /// TrackViewBusiness calls run the SQL of App/Dal/Repositories/Sql/TrackViewSqlRepository with bound parameters;
    /// the others hand on to the synchronous members of the older contract.
    /// </summary>
    public partial class TrackViewRepository : AppTrackViewDal
    {
        private static List<DatabaseParameter> Params(params (string Name, object Value)[] values)
        {
            return values.Select(v => new DatabaseParameter(v.Name, v.Value ?? DBNull.Value)).ToList();
        }

        async Task<(bool, string)> AppTrackViewDal.SetFavouriteAsync(int detailId, bool isFavourite)
        {
            try
            {
                // A favourite is stored as 1 and a non-favourite as NULL, not 0, and only for the
                // active user.
                await ExecNonQueryAsync(TrackViewSqlRepository.SetTrackFavourite(),
                    Params(("@isfav", isFavourite ? (object)1 : DBNull.Value), ("@detailid", detailId),
                        ("@userid", HeliumGlobal.Instance.ActiveUserId)));
                return (true, string.Empty);
            }
            catch (Exception ex)
            {
                // Any failure, whether from the connection or the statement, comes back as false
                // with its message instead of being thrown.
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// The Update*ForTrack members use nothing of the track except its DetailId.
        /// </summary>
        async Task AppTrackViewDal.UpdateBpmForTrack(HeliumTrack track, int newBpm)
        {
            await ExecNonQueryAsync(TrackViewSqlRepository.UpdateBpmForTrack(),
                Params(("@newbpm", newBpm), ("@detailid", track.DetailId)));
        }

        async Task AppTrackViewDal.UpdateTemperatureForTrack(HeliumTrack track, float temperature)
        {
            await ExecNonQueryAsync(TrackViewSqlRepository.UpdateTemperatureForTrack(),
                Params(("@temperature", temperature), ("@detailid", track.DetailId)));
        }

        async Task AppTrackViewDal.UpdateInitialKeyForTrack(HeliumTrack track, string initialKey)
        {
            await ExecNonQueryAsync(TrackViewSqlRepository.UpdateInitialKeyForTrack(),
                Params(("@newkey", initialKey), ("@detailid", track.DetailId)));
        }

        async Task AppTrackViewDal.UpdateMoodForTrackAsync(HeliumTrack track, string mood)
        {
            await ExecNonQueryAsync(TrackViewSqlRepository.UpdateMood(),
                Params(("@mood", mood), ("@detailid", track.DetailId)));
        }

        Task AppTrackViewDal.UpdateTagsOnFiles(IMFileList fileList,
            Action<string, int, IDbConnection, IDbTransaction> updateAlbumPictureAction, HeliumTrack track)
        {
            // The older form runs its statements on its own connections: the callback gets none to join.
            Action<string, int> action = null;
            // A null callback stays null, so the older form is handed null and not an empty
            // wrapper.
            if (updateAlbumPictureAction != null)
                action = (path, albumId) => updateAlbumPictureAction(path, albumId, null, null);
            return UpdateTagsOnFiles(fileList, action);
        }

        async Task<RemoveTracksHolder> AppTrackViewDal.RemoveTracksOpt(List<HeliumTrack> tracks, Action updateProgressAction)
        {
            // The artists of the tracks, read before the removal: those without a row afterwards were removed with them.
            var artistIds = new HashSet<int>();
            // This runs one query per track; the set merges artists shared by several tracks, so
            // each id is checked only once later.
            foreach (var track in tracks)
                artistIds.UnionWith(GetIdListByQuery("SELECT artist_id FROM tblArtist_x_Detail WHERE detail_id=@detailid",
                    Params(("@detailid", track.DetailId))));

            // The existence checks below look for rows that are left after this removal, so they
            // must come after it.
            await RemoveTracks(tracks);
            // Progress is reported once, after all tracks are gone, and only if a callback was
            // given.
            updateProgressAction?.Invoke();

            // True when the COUNT(*) query returns more than 0; every id checked costs one query.
            bool Exists(string sql, string name, int id) => ExecuteScalarAsInt(sql, Params((name, id)), 0) > 0;
            // The new HashSet copies AffectedAlbumIds as it stands after the removal.
            var affectedAlbums = new HashSet<int>(AffectedAlbumIds);
            // An album or artist that no longer has a row is reported as removed, e.g. affected
            // albums {3, 7} with only 7 left give RemovedAlbums [3]; initializers run in order, so
            // orphaned labels are removed last, after those checks.
            return new RemoveTracksHolder
            {
                AffectedAlbums = affectedAlbums,
                RemovedAlbums = affectedAlbums.Where(id => !Exists("SELECT COUNT(*) FROM tblAlbums WHERE Album_ID=@albumid", "@albumid", id)).ToList(),
                AffectedArtists = artistIds,
                RemovedArtists = artistIds.Where(id => !Exists("SELECT COUNT(*) FROM tblArtists WHERE Artist_ID=@artistid", "@artistid", id)).ToList(),
                RemovedLabels = RemoveOrphanedLabels()
            };
        }

        async Task AppTrackViewDal.UpdateLyricsAsync(int detailId, string lyrics)
        {
            var parameters = Params(("@detailid", detailId), ("@lyrics", lyrics));
            bool hasLyrics;
            // Read returns true on the first row, so any row counts as the track already having
            // lyrics.
            using (var reader = await ExecuteReaderAsync(TrackViewSqlRepository.HasLyrics(), Connection, Params(("@detailid", detailId))))
            {
                hasLyrics = reader.Read();
            }
            // The reader is disposed before this write, and UpsertLyrics builds its statement from
            // hasLyrics.
            await ExecNonQueryAsync(TrackViewSqlRepository.UpsertLyrics(hasLyrics), parameters);
        }

        /// <summary>
        /// Runs the same statement as the first step of UpdateGainForFileAsync, synchronously and
        /// with no parent update.
        /// </summary>
        void AppTrackViewDal.UpdateReplayGain(int detailId, double trackGain, double albumGain)
        {
            ExecNonQuery(TrackViewSqlRepository.UpdateGainById(),
                Params(("@trackgain", trackGain), ("@albumgain", albumGain), ("@detailid", detailId)));
        }

        async Task AppTrackViewDal.UpdateGainForFileAsync(int detailId, double trackGain, double albumGain, int parentDetailId)
        {
            await ExecNonQueryAsync(TrackViewSqlRepository.UpdateGainById(),
                Params(("@trackgain", trackGain), ("@albumgain", albumGain), ("@detailid", detailId)));
            // The track's own row is always updated; a parent id above 0 also writes the gains by
            // parent through UpdateGainByIdSubtrack, while 0 or a negative id skips that step.
            if (parentDetailId > 0)
                await ExecNonQueryAsync(TrackViewSqlRepository.UpdateGainByIdSubtrack(),
                    Params(("@trackgain", trackGain), ("@albumgain", albumGain), ("@parentid", parentDetailId)));
        }

        void AppTrackViewDal.UpdateMetadata(int detailId, string filename, HeliumTrack track)
        {
            long fileSize = track.Filesize;
            // The size on disk wins when the file exists; otherwise, for example when the file is
            // missing or the name is empty, the track's stored Filesize is written.
            if (!string.IsNullOrEmpty(filename) && System.IO.File.Exists(filename))
                fileSize = new System.IO.FileInfo(filename).Length;
            ExecNonQuery(TrackViewSqlRepository.UpdateDetailMetaData(),
                Params(("@bitrate", track.Bitrate), ("@frequency", track.Frequency), ("@vbrcbr", track.VbrCbr),
                    ("@filesize", fileSize), ("@duration", track.Songlength), ("@bps", track.BitsPerSample), ("@detailid", detailId)));
        }

        async Task AppTrackViewDal.UpdateFiletypeByIdAsync(int detailId, byte itemType)
        {
            await ExecNonQueryAsync(TrackViewSqlRepository.UpdateFileTypeById(),
                Params(("@itemtype", itemType), ("@detailid", detailId)));
        }

        void AppTrackViewDal.UpdateLastModifiedForFilename(string filename)
        {
            // Two times are stored: the file's last write time and the local time of this update.
            var lastChanged = System.IO.File.GetLastWriteTime(filename);
            // The file is matched by directory and name separately, e.g. C:\Music\a.mp3 gives
            // directory C:\Music, passed through ExcludeTrailingBackslash, and name a.mp3.
            ExecNonQuery(TrackViewSqlRepository.UpdateLastModified(),
                Params(("@lastchanged", lastChanged), ("@modified", DateTime.Now),
                    ("@path", Helium.Utils.FileSystemHelper.ExcludeTrailingBackslash(System.IO.Path.GetDirectoryName(filename))), ("@filename", System.IO.Path.GetFileName(filename))));
        }

        async Task<List<HeliumTrack>> AppTrackViewDal.GetDirtyBpmItemsAsync()
        {
            var list = new List<HeliumTrack>();
            // There are no parameters; columns are read by position as id, path, file name, BPM
            // and play counter, so the SQL's column order must match.
            using (var reader = await ExecuteReaderAsync(TrackViewSqlRepository.WsUpdatesBpm(), Connection, new List<DatabaseParameter>()))
            {
                while (reader.Read())
                {
                    // Only these five fields are set; every other field of each HeliumTrack keeps
                    // its default.
                    list.Add(new HeliumTrack
                    {
                        DetailId = DbHelpers.GetDbInt(reader, 0),
                        Path = DbHelpers.GetDbString(reader, 1),
                        Filename = DbHelpers.GetDbString(reader, 2),
                        Bpm = DbHelpers.GetDbInt(reader, 3),
                        PlayCounter = DbHelpers.GetDbInt(reader, 4)
                    });
                }
            }
            return list;
        }

        async Task<List<int>> AppTrackViewDal.GetTracksFromSearchAsync(string expr)
        {
            // The term is lowered and wrapped in % for a substring LIKE, e.g. "Daft" becomes
            // "%daft%"; a null expr gives "%%".
            var ids = await GetIdListByQueryAsync(TrackViewSqlRepository.GetSearchResult(),
                Params(("@term", "%" + (expr ?? string.Empty).ToLower() + "%")));
            return ids.ToList();
        }

        async Task<List<int>> AppTrackViewDal.GetTracksFromSearchAsync(string expr, List<SimpleSearchField> fields)
        {
            // Without fields, the search SQL's own columns (artist, title, subtitle, remix, album).
            if (fields == null || fields.Count == 0)
                return await ((AppTrackViewDal)this).GetTracksFromSearchAsync(expr);
            // Each field adds one LIKE and the LIKEs are joined by OR, all sharing @term; e.g. two
            // fields give lower(f1) LIKE @term OR lower(f2) LIKE @term, with f1 and f2 taken from
            // ToSqlField.
            var where = string.Join(" OR ", fields.Select(f => "lower(" + f.ToSqlField() + ") LIKE @term"));
            var ids = await GetIdListByQueryAsync("SELECT tblDetail.detail_id FROM tblDetail WHERE " + where,
                Params(("@term", "%" + (expr ?? string.Empty).ToLower() + "%")));
            return ids.ToList();
        }

        async Task<HeliumTrack?> AppTrackViewDal.GetParentTrackForSubtrackAsync(int parentId)
        {
            using (var reader = await ExecuteReaderAsync(TrackViewSqlRepository.GetParentTrackForSubtrack(), Connection,
                       Params(("@parentid", parentId))))
            {
                // Only the first row is read; when there is no row the result is null.
                if (!reader.Read()) return null;
                return new HeliumTrack
                {
                    DetailId = DbHelpers.GetDbInt(reader, 0),
                    Path = DbHelpers.GetDbString(reader, 1),
                    Filename = DbHelpers.GetDbString(reader, 2)
                };
            }
        }

        Dictionary<PluginExternalIds, string> AppTrackViewDal.ExternalIdsForTrack(int detailId)
        {
            var result = new Dictionary<PluginExternalIds, string>();
            // One query runs per PluginExternalIds value; null or empty values are left out, so
            // the dictionary holds only the ids that were found.
            foreach (PluginExternalIds idType in Enum.GetValues(typeof(PluginExternalIds)))
            {
                var value = ExecuteScalarAsString(TrackViewSqlRepository.GetIdByIdAndRefId(),
                    Params(("@idtype", (int)idType), ("@referenceid", detailId)));
                if (!string.IsNullOrEmpty(value)) result[idType] = value;
            }
            return result;
        }

        ExtraMetaDataForScripts AppTrackViewDal.GetExtraDataForTrack(int detailId)
        {
            var extra = new ExtraMetaDataForScripts();
            using (var reader = ExecuteReader(TrackViewSqlRepository.GetExtraDataForTrack(), Connection, Params(("@detailid", detailId))))
            {
                // With no row, the object comes back with its default values rather than null.
                if (reader.Read())
                {
                    extra.Quality = DbHelpers.GetDbInt(reader, 0);
                    extra.Biography = DbHelpers.GetDbString(reader, 1);
                    extra.Lyrics = DbHelpers.GetDbString(reader, 2);
                }
            }
            return extra;
        }

        async Task<Dictionary<int, ExtraMetaDataForScripts>> AppTrackViewDal.GetExtraDataForTracksAsync(IEnumerable<int> detailIds)
        {
            var result = new Dictionary<int, ExtraMetaDataForScripts>();
            var ids = detailIds.ToList();
            // Empty input returns an empty dictionary without running a query.
            if (ids.Count == 0) return result;
            // Placeholders are named @id0, @id1, and so on, one per id in input order, and are
            // passed both to the SQL builder and as parameters.
            var names = ids.Select((id, i) => "@id" + i).ToList();
            var parameters = ids.Select((id, i) => new DatabaseParameter(names[i], id)).ToList();
            using (var reader = await ExecuteReaderAsync(TrackViewSqlRepository.GetExtraDataForTracks(names), Connection, parameters))
            {
                while (reader.Read())
                {
                    var detailId = DbHelpers.GetDbInt(reader, 0);
                    // The first row for a detail id wins and later rows for the same id are
                    // skipped; ids with no row are absent from the result.
                    if (result.ContainsKey(detailId)) continue;
                    result[detailId] = new ExtraMetaDataForScripts
                    {
                        Quality = DbHelpers.GetDbInt(reader, 1),
                        Biography = DbHelpers.GetDbString(reader, 2),
                        Lyrics = DbHelpers.GetDbString(reader, 3)
                    };
                }
            }
            return result;
        }

        void AppTrackViewDal.AddTrackToVolume(int volume, int detailId)
        {
            ExecNonQuery(TrackViewSqlRepository.AddTrackToVolume(), Params(("@detailid", detailId), ("@volume", volume)));
        }

        void AppTrackViewDal.RemoveTrackFromVolume(int detailId)
        {
            ExecNonQuery(TrackViewSqlRepository.DeleteFromVolume(), Params(("@detailid", detailId)));
        }

        void AppTrackViewDal.AssignTrackToVolumes(int detailId, HashSet<int> volumes, bool keepExisting)
        {
            // Without keepExisting the track first leaves its volumes, so an empty set then leaves
            // it in none.
            if (!keepExisting)
                ExecNonQuery(TrackViewSqlRepository.DeleteFromVolume(), Params(("@detailid", detailId)));
            // Each volume gets its own insert statement.
            foreach (var volume in volumes)
                ExecNonQuery(TrackViewSqlRepository.AddTrackToVolume(), Params(("@detailid", detailId), ("@volume", volume)));
        }

        async Task<Dictionary<int, HeliumVolume>> AppTrackViewDal.GetVolumeCacheAsync()
        {
            var result = new Dictionary<int, HeliumVolume>();
            using (var reader = await ExecuteReaderAsync(TrackViewSqlRepository.GetVolumeCache(), Connection, new List<DatabaseParameter>()))
            {
                while (reader.Read())
                {
                    var volume = new HeliumVolume
                    {
                        Id = DbHelpers.GetDbInt(reader, 0),
                        Name = DbHelpers.GetDbString(reader, 1),
                        ParentId = DbHelpers.GetDbInt(reader, 2),
                        Path = DbHelpers.GetDbString(reader, 3)
                    };
                    // A repeated id replaces the earlier volume.
                    result[volume.Id] = volume;
                }
            }
            return result;
        }

        async Task<Dictionary<int, List<int>>> AppTrackViewDal.GetVolumeDetailItemsAsync()
        {
            var result = new Dictionary<int, List<int>>();
            using (var reader = await ExecuteReaderAsync(TrackViewSqlRepository.GetVolumeDetailItems(), Connection, new List<DatabaseParameter>()))
            {
                while (reader.Read())
                {
                    var volumeId = DbHelpers.GetDbInt(reader, 0);
                    // Groups detail ids by volume id in read order and creates each list on that
                    // volume's first row.
                    if (!result.TryGetValue(volumeId, out var list))
                        result[volumeId] = list = new List<int>();
                    list.Add(DbHelpers.GetDbInt(reader, 1));
                }
            }
            return result;
        }

        List<int> AppTrackViewDal.GetArtistForGroupMember(int artistId)
        {
            return GetIdListByQuery(TrackViewSqlRepository.GetArtistsForGroupMember(), Params(("@artid", artistId))).ToList();
        }

        int AppTrackViewDal.GetArtistIdByName(string name)
        {
            // The artist lookup SQL is chosen by the connection's DatabaseType.
            return ExecuteScalarAsInt(ArtistViewSqlRepository.GetArtistId(Connection.DatabaseType), Params(("@name", name)));
        }

        Dictionary<int, List<int>> AppTrackViewDal.GetGroupArtistIdsForMembers(IEnumerable<int> memberArtistIds)
        {
            var result = new Dictionary<int, List<int>>();
            var ids = memberArtistIds.ToList();
            if (ids.Count == 0) return result;
            // Placeholders @m0, @m1, and so on are joined by commas into the SQL, e.g. three
            // members give "@m0,@m1,@m2".
            var names = ids.Select((id, i) => "@m" + i).ToList();
            var parameters = ids.Select((id, i) => new DatabaseParameter(names[i], id)).ToList();
            using (var reader = ExecuteReader(TrackViewSqlRepository.GetGroupArtistIdsForMembers(string.Join(",", names)), Connection, parameters))
            {
                while (reader.Read())
                {
                    var groupId = DbHelpers.GetDbInt(reader, 0);
                    var memberId = DbHelpers.GetDbInt(reader, 1);
                    // Keyed by member: each member id maps to every group id found for it.
                    if (!result.TryGetValue(memberId, out var list))
                        result[memberId] = list = new List<int>();
                    list.Add(groupId);
                }
            }
            return result;
        }
        #region Members no caller uses yet: the synchronous members of the older contract

        /// <summary>
        /// These wrappers run the synchronous call before the task is created, so the work happens
        /// on the calling thread and an exception is thrown at the call rather than stored in the
        /// task.
        /// </summary>
        Task<List<int>> AppTrackViewDal.GetTrackIdsAsync(string sqlArg, bool isOptimized) => Task.FromResult(GetTrackIds(sqlArg, isOptimized));
        Task<List<TrackGenre>> AppTrackViewDal.GenresAsync() => Task.FromResult(Genres);
        Task<Dictionary<int, List<int>>> AppTrackViewDal.GetGenreMappingsAsync() => Task.FromResult(GetGenreMappings());
        Task<Dictionary<int, List<HeliumArtistDetailItem>>> AppTrackViewDal.GetArtistMappingsAsync() => Task.FromResult(GetArtistMappings());
        Task<int> AppTrackViewDal.GetRatingForTrackAsync(int detailId) => Task.FromResult(GetRatingForTrack(detailId));

        async Task AppTrackViewDal.RemoveTracksEx(List<HeliumTrack> tracks, Action updateProgressAction)
        {
            // Same removal and progress call as RemoveTracksOpt, but without collecting what was
            // removed.
            await RemoveTracks(tracks);
            updateProgressAction?.Invoke();
        }

        Task<List<int>> AppTrackViewDal.GetTracksFromArtistAsync(int artistId) => Task.FromResult(GetTracksFromArtist(artistId));
        Task<int> AppTrackViewDal.GetAlbumIdForDetailItemAsync(int detailId) => Task.FromResult(GetAlbumIdForDetailItem(detailId));
        Task<List<DateTime>> AppTrackViewDal.PlayedDatesAsync(int detailId) => Task.FromResult(PlayedDates(detailId));
        /// <summary>
        /// A new empty set is passed as the second argument on every call.
        /// </summary>
        Task<IEnumerable<int>> AppTrackViewDal.GetSimilarTracksAsync(HeliumTrack track) => Task.FromResult(GetSimilarTracks(track, new HashSet<int>()));
        Task<int> AppTrackViewDal.PlayCounterAsync(int detailId) => Task.FromResult(PlayCounter(detailId));
        int AppTrackViewDal.PlayCounterSync(int detailId) => PlayCounter(detailId);
        Task<DateTime?> AppTrackViewDal.LastPlayedAsync(int detailId) => Task.FromResult(LastPlayed(detailId));
        Task<List<int>> AppTrackViewDal.GetTracksFromQueryAsync(string qry, string customSort) => Task.FromResult(GetTracksFromQuery(qry, customSort));
        Task<List<StatisticsKeyValue>> AppTrackViewDal.GetTrackStatisticsForAlbumAsync(HeliumAlbum album) => Task.FromResult(GetTrackStatisticsForAlbum(album));
        Task<List<int>> AppTrackViewDal.GetTracksForGenreAsync(int genreId) => Task.FromResult(GetTracksForGenre(genreId));
        Task<List<int>> AppTrackViewDal.GetTracksForGenreStyleAsync(int styleId) => Task.FromResult(GetTracksForGenreStyle(styleId));
        Task<List<int>> AppTrackViewDal.GetTracksForReleaseYearAsync(int year) => Task.FromResult(GetTracksForReleaseYear(year));

        async Task<List<int>> AppTrackViewDal.GetTracksForReleaseYearAndRecYearAsync(int year)
        {
            // Unlike its neighbours, this member queries directly, bound to the active user's id
            // as well as the year.
            var ids = await GetIdListByQueryAsync(TrackViewSqlRepository.TracksForRelYearAndRecYear(),
                Params(("@year", year), ("@userid", HeliumGlobal.Instance.ActiveUserId)));
            return ids.ToList();
        }

        Task<List<int>> AppTrackViewDal.GetSubtrackIdsByIdAsync(int id) => Task.FromResult(GetSubtrackIdsById(id));
        Task<List<HeliumTrack>> AppTrackViewDal.GetDirtyItemsAsync() => Task.FromResult(GetDirtyItems);

        Task AppTrackViewDal.ClearDirtyItemsAsync()
        {
            ClearDirtyItems();
            return Task.CompletedTask;
        }

        Task<List<TrackHolder>> AppTrackViewDal.GetAllFilesInPathAsync(string rootPath) => Task.FromResult(GetAllFilesInPath(rootPath));

        Task AppTrackViewDal.UpdateFilenameAndTypeByIdAsync(int detailId, string filename, byte itemType, int bitrate, int sampleRate,
            int vbrCbr, bool hasSubtracks, long duration)
        {
            UpdateFilenameAndTypeById(detailId, filename, itemType, bitrate, sampleRate, vbrCbr, hasSubtracks, duration);
            return Task.CompletedTask;
        }

        Task<List<TrackHolder>> AppTrackViewDal.GetFilesFromArtistAsync(int artistId) => Task.FromResult(GetFilesFromArtist(artistId));
        Task<List<TrackHolder>> AppTrackViewDal.GetFilesFromAlbumAsync(int albumId) => Task.FromResult(GetFilesFromAlbum(albumId));

        Task AppTrackViewDal.UpdateArtistTagsOnFilesAsync(IMFileList fileList)
        {
            UpdateArtistTagsOnFiles(fileList);
            return Task.CompletedTask;
        }

        Task AppTrackViewDal.MoveTracksToAlbumAsync(List<HeliumTrack> tracks, HeliumAlbum album)
        {
            MoveTracksToAlbum(tracks, album);
            return Task.CompletedTask;
        }

        Task<List<int>> AppTrackViewDal.AllTracksForLabelAsync(int labelId) => Task.FromResult(AllTracksForLabel(labelId));

        async Task AppTrackViewDal.UpdateTotalTracksForAlbum(int albumId)
        {
            // Reads the album's track total first, then writes it back with SetTotalTracksForAlbum
            // as a second, separate statement.
            var total = await ExecuteScalarAsIntAsync(TrackViewSqlRepository.GetTotalTracksForAlbum(), Params(("@albumid", albumId)), 0);
            await ExecNonQueryAsync(TrackViewSqlRepository.SetTotalTracksForAlbum(), Params(("@total", total), ("@albumid", albumId)));
        }

        #endregion
    }
}
