/*
 * Adds files in one pass: existing artists and albums are read in, new root folders are stored,
 * then each file's tags are read and its detail row and subtrack rows are inserted at once on the
 * repository connection. Ratings, genres, labels, comments, lyrics and pictures are gathered into
 * lists during the loop and written in bulk afterwards. After the bulk writes, artists are
 * committed and updated, new albums get cross-artist links, pictures and ratings, and every album
 * touched gets its summary rebuilt. The error list, cancel flag and artist helper data are
 * instance state reset at the start of each add, so one instance runs one add at a time.
 * BindInterfaces supplies the progress, path and cancellation hooks, and each of them is skipped
 * when not bound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Repositories.Sql;
using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Core.Repositories
{
    /// <summary>
    /// Adds audio files to the library: one tblDetail row per file (and per subtrack), with its
    /// album, artists, genres, labels, ratings, comments, lyrics and album picture. Files that the
    /// tag library cannot read as audio are skipped and noted in the error log.
    /// </summary>
    public class AddToDatabaseRepository : RepositoryBase, IAddToDb, Helium.Abstractions.Interfaces.Dal.IAddToDb
    {
        private readonly IDatabaseHelpers _databaseHelpers;
        private readonly IArtistDatabaseHelpers _artistDatabaseHelpers;
        private readonly IUpdateDatabaseRepository _updateDatabaseRepository;
        private readonly IArtistUpdaterRepository _artistUpdater;
        private readonly IAlbumSummaryUpdaterRepository _albumSummaryUpdater;
        private readonly IIMAudioFileFactory _audioFileFactory;
        private readonly IIMTagSettings _tagSettings;
        private readonly IGeneralSettings _generalSettings;
        private readonly IUserManager _userManager;
        private readonly IPictureManager _pictureManager;
        /// <summary>
        /// One "path: reason" entry per failure; cleared at the start of every add and written to
        /// ErrorLogFilename at the end.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        private Action<string> _pathChangedAction;
        /// <summary>
        /// Set by CancelAdd and reset at the start of every add; it is checked only before each
        /// file, so a file already being read is finished.
        /// </summary>
        private bool _cancelRequested;

        public AddToDatabaseRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging,
            IDatabaseHelpers databaseHelpers, IArtistDatabaseHelpers artistDatabaseHelpers,
            IUpdateDatabaseRepository updateDatabaseRepository, IArtistUpdaterRepository artistUpdater,
            IAlbumSummaryUpdaterRepository albumSummaryUpdater, IIMAudioFileFactory audioFileFactory,
            IIMTagSettings tagSettings, IGeneralSettings generalSettings, IUserManager userManager,
            IPictureManager pictureManager) : base(connection, log, extendedLogging)
        {
            _databaseHelpers = databaseHelpers;
            _artistDatabaseHelpers = artistDatabaseHelpers;
            _updateDatabaseRepository = updateDatabaseRepository;
            _artistUpdater = artistUpdater;
            _albumSummaryUpdater = albumSummaryUpdater;
            _audioFileFactory = audioFileFactory;
            _tagSettings = tagSettings;
            _generalSettings = generalSettings;
            _userManager = userManager;
            _pictureManager = pictureManager;
        }

        /// <summary>
        /// Stays true after a run with any failed file until the next add clears the list.
        /// </summary>
        public bool AnyErrors => _errors.Count > 0;

        /// <summary>
        /// A fixed name in the temp folder, so each run that has errors overwrites the log of the
        /// previous one.
        /// </summary>
        public string ErrorLogFilename => Path.Combine(Path.GetTempPath(), "HeliumAddToDatabaseErrors.log");

        /// <summary>
        /// Stores the hooks only; any of them may be null, and each use below checks for that.
        /// </summary>
        public void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater, Action<string> pathChangedAction)
        {
            Cancellation = cancellation;
            ProgressUpdater = progressUpdater;
            _pathChangedAction = pathChangedAction;
        }

        /// <summary>
        /// The add stops before the next file; what was added so far stays.
        /// </summary>
        public void CancelAdd()
        {
            _cancelRequested = true;
        }

        public Task CancelAddAsync()
        {
            CancelAdd();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Either the own flag or the bound token stops the add; with no token bound only CancelAdd
        /// counts.
        /// </summary>
        private bool IsCancelled => _cancelRequested || (Cancellation != null && Cancellation.GetCancellationToken.IsCancellationRequested);

        /// <summary>
        /// Adds files (already known not to be in the library) found under rootFolders, which are
        /// stored as add paths. pictures are the picture files found beside them; the first one in
        /// an album's folder becomes its picture unless the tags hold one. volumeId &lt;= 0 means
        /// no volume.
        /// </summary>
        public async Task<AddToDatabaseResult> AddFilesToDatabase(IEnumerable<string> rootFolders, IEnumerable<string> files, IEnumerable<string> pictures, int volumeId)
        {
            var result = new AddToDatabaseResult { UpdatedArtistIds = new List<int>() };
            _errors.Clear();
            _cancelRequested = false;
            // Drops artist data left from an earlier run before the existing artists are loaded
            // again.
            _artistDatabaseHelpers.ClearData();

            using (var con = GetConnection)
            {
                // The reader runs on a connection from GetConnection that is disposed once the
                // artists are loaded, before the file loop starts.
                await _artistDatabaseHelpers.PopulateExistingArtistsAsync(ExecuteReader(AddToDatabaseSqlRepository.GetExistingArtists(), con, null));
            }

            // A null folder list is treated as empty.
            AddRootFolders(rootFolders ?? Enumerable.Empty<string>());

            // Albums already in the library, so a file in a known album folder reuses that album's
            // id instead of inserting a new album.
            var existingAlbums = ReadExistingAlbums();
            var albums = new List<AddAlbumItem>();
            var addedFiles = new List<AddFileItem>();
            var ratings = new List<DetailRatingItem>();
            var genres = new List<DetailGenreItem>();
            var labels = new List<DetailLabelItem>();
            var comments = new List<Helium.Dal.Core.Helpers.MultipleCommentHolder>();
            var lyrics = new Dictionary<int, string>();
            var albumPicturesFromTags = new List<AddAlbumItem>();
            // Keys ignore case, so one artist spelled in different case keeps a single picture
            // entry.
            var artistPicturesFromTags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // One parameter list and one insert statement are built once and refilled for every
            // file instead of being rebuilt each time.
            var detailParameters = AddingHelpers.AllDetailInsertParameters();
            var insertDetailSql = detailParameters.GetInsertStatement(Connection.DatabaseType);
            // Files are enumerated once into a list so the count is known for progress reporting.
            var fileList = files.ToList();

            for (var i = 0; i < fileList.Count; i++)
            {
                // Files after the cancel point are left unread; rows already inserted stay.
                if (IsCancelled) break;

                var file = fileList[i];
                // Progress is reported before the file is read, so the first file shows as 0 of N.
                ProgressUpdater?.UpdateUiMultipleSteps(i, fileList.Count, 0);
                _pathChangedAction?.Invoke(file);

                var audioFile = _audioFileFactory.Create();
                try
                {
                    // A file that fails to load is recorded and skipped before anything is
                    // inserted for it.
                    audioFile.LoadFile(file, false);
                }
                catch (Exception ex)
                {
                    _errors.Add($"{file}: {ex.Message}");
                    continue;
                }

                // Not an audio file the tag library can read: skipped.
                if (!audioFile.IsValid)
                {
                    _errors.Add($"{file}: not a readable audio file");
                    continue;
                }

                try
                {
                    var multipleArtists = new MultipleArtists();
                    var subtrackManager = new SubtrackManager();
                    var holder = AddingHelpers.FillDetailParametersFromAudioFile(detailParameters, multipleArtists, audioFile, _tagSettings, _databaseHelpers, subtrackManager);

                    // The album is resolved before the insert because the detail row needs
                    // @Album_ID.
                    var album = GetOrCreateAlbum(audioFile, holder, albums, existingAlbums);
                    detailParameters.SetIntByKey("@Album_ID", album.AlbumId);

                    // This id ties the artists, ratings, genre, label, comments, lyrics, volume
                    // link and subtracks to the new row.
                    var detailId = InsertAndGetId(insertDetailSql, detailParameters);

                    _artistDatabaseHelpers.AddMultipleArtistsToDatabaseFromAdd(detailId, multipleArtists);
                    AddingHelpers.HandleRatings(ratings, detailId, audioFile, _userManager, Log, _tagSettings, false);
                    // Every file gets a genre and a label entry, with an empty string when the tag
                    // has none.
                    genres.Add(new DetailGenreItem { DetailId = detailId, Genre = holder.AddedGenre ?? string.Empty });
                    labels.Add(new DetailLabelItem { DetailId = detailId, Label = holder.AddedLabel ?? string.Empty });
                    if (audioFile.HasMultipleComments)
                        AddingHelpers.HandleMultipleComments(detailId, audioFile, comments);
                    if (!string.IsNullOrEmpty(audioFile.Lyrics))
                        AddingHelpers.AddLyrics(detailId, audioFile.Lyrics, lyrics);
                    AddingHelpers.HandleAttachedPictures(audioFile, albumPicturesFromTags, artistPicturesFromTags, _pictureManager);

                    // A volume id of zero or below links nothing.
                    if (volumeId > 0)
                        ExecuteNonQueryUsingSpecificCon(AddToDatabaseSqlRepository.AddTrackToVolume(), Connection, new List<DatabaseParameter>
                        {
                            new DatabaseParameter("@detailid", detailId),
                            new DatabaseParameter("@volid", volumeId)
                        }, null);

                    if (holder.HasSubtracks)
                        AddSubtracks(audioFile, subtrackManager, detailId, multipleArtists.Count, album.AlbumId, holder.Album, ratings);

                    addedFiles.Add(new AddFileItem
                    {
                        DetailId = detailId,
                        AlbumId = album.AlbumId,
                        AlbumGuid = album.AlbumGuid,
                        Filename = file,
                        Album = holder.Album,
                        Artist = holder.Artist,
                        AlbumArtist = holder.AlbumArtist,
                        ArtistSortOrder = holder.ArtistSortOrder,
                        AlbumArtistSortOrder = holder.AlbumArtistSortOrder,
                        AlbumSubtitle = holder.AlbumSubtitle,
                        AlbumVersion = holder.AlbumVersion,
                        AlbumLabel = holder.AddedLabel,
                        AlbumYear = holder.Year,
                        Path = album.AlbumPath
                    });
                    // Counted only when every step for the file has succeeded.
                    result.FilesAdded++;
                }
                catch (Exception ex)
                {
                    // A failure in one file is logged and recorded, and the loop goes on to the
                    // next file.
                    Log.Error($"AddFilesToDatabase: {file}: {ex.Message}", ex);
                    _errors.Add($"{file}: {ex.Message}");
                }
            }

            // Marks the file loop as finished before the bulk writes start.
            ProgressUpdater?.UpdateUiMultipleSteps(1, 1, 1);

            // Ratings first: the artist summary reads the tracks through the current user's rating rows.
            await _updateDatabaseRepository.AddRatingsAsync(ratings);
            await _updateDatabaseRepository.ResetGenreManagerAsync();
            await _updateDatabaseRepository.ResetLabelManagerAsync();
            await _updateDatabaseRepository.CreateGenreEntriesAsync(genres);
            await _updateDatabaseRepository.CreateLabelEntriesAsync(labels);
            // Comments and lyrics are written straight away on the repository connection rather
            // than through the update repository.
            AddCommentsAndLyrics(comments, lyrics);

            // Artist links, then the artists themselves (created and bound by the artist updater).
            await _artistDatabaseHelpers.CommitChangesAsync((sql, parameters) => ExecuteNonQueryUsingSpecificConAsync(sql, Connection, parameters));
            // The artist updater shares this run's cancellation and progress reporting.
            _artistUpdater.Cancellation = Cancellation;
            _artistUpdater.ProgressUpdater = ProgressUpdater;
            await _artistUpdater.UpdateArtistTable(artistPicturesFromTags);
            result.UpdatedArtistIds.AddRange(_artistUpdater.UpdatedArtistIds);

            using (var con = GetConnection)
            {
                // Artists are read again after the updater has run, so ExistingArtistsList
                // includes the ones just created, which the album cross links below need.
                await _artistDatabaseHelpers.PopulateExistingArtistsAsync(ExecuteReader(AddToDatabaseSqlRepository.GetExistingArtists(), con, null));
            }

            // Only albums created in this run get cross links, pictures and ratings; reused
            // existing albums keep theirs.
            var newAlbums = albums.Where(x => x.AlbumState == AlbumState.New).ToList();
            await AddingHelpers.AddAlbumsCrossArtists(newAlbums, _artistDatabaseHelpers.ExistingArtistsList, this, null);

            AddAlbumPictures(newAlbums, albumPicturesFromTags, pictures?.ToList() ?? new List<string>());
            CreateAlbumRatings();

            // Album summaries: new albums with the values worked out here, existing ones from their
            // stored tracks.
            var addedAlbumArtists = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var album in albums)
            {
                if (album.AlbumState == AlbumState.New)
                {
                    // Also reports through isVariousArtists whether the album counts as a various
                    // artists album, which is passed on to the summary.
                    var albumArtist = AddToDatabaseRepositoryShared.GetAlbumArtistOpt(album.AlbumId, album.AlbumName, albums, _generalSettings, addedAlbumArtists, out var isVariousArtists);
                    var albumArtistSortOrder = AddToDatabaseRepositoryShared.GetAlbumArtistSortOrderOpt(album.AlbumId, albums, _databaseHelpers, addedFiles, _generalSettings);
                    var albumSubtitle = AddToDatabaseRepositoryShared.GetAlbumSubtitle(album.AlbumId, addedFiles);
                    await _albumSummaryUpdater.UpdateAlbumSummaryByIdAsync(album.AlbumId, album.AddedDate, true, 0, Connection, albumArtist, albumArtistSortOrder, isVariousArtists, albumSubtitle);
                }
                else
                {
                    // Existing albums are rebuilt from their stored tracks, with no added date and
                    // no values worked out here.
                    await _albumSummaryUpdater.UpdateAlbumSummaryByIdAsync(album.AlbumId, null, false, 0, Connection);
                }
            }

            if (AnyErrors)
            {
                try
                {
                    // IO errors while writing the log are ignored so they cannot fail the add; the
                    // entries stay in _errors and AnyErrors stays true.
                    File.WriteAllLines(ErrorLogFilename, _errors);
                }
                catch (IOException)
                {
                }
            }

            // Only cancellation makes the result false; a run where some files failed still
            // reports true, with the failures in the log.
            result.OkResult = !IsCancelled;
            return result;
        }

        /// <summary>
        /// Inserts each root folder not yet stored as an add path, comparing paths ignoring case.
        /// known.Add also drops repeats within the input, so with "D:\Music" stored and input
        /// "d:\music", "E:\Rips", "E:\Rips", only "E:\Rips" is inserted, once. Empty entries are
        /// skipped.
        /// </summary>
        private void AddRootFolders(IEnumerable<string> rootFolders)
        {
            var known = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var con = GetConnection)
            {
                using (var reader = ExecuteReader(AddToDatabaseSqlRepository.GetAddPaths(), con, null))
                {
                    while (reader.Read())
                        known.Add(GetDbString(reader, 0, ""));
                }
            }

            foreach (var folder in rootFolders)
            {
                if (string.IsNullOrEmpty(folder) || !known.Add(folder)) continue;
                ExecuteNonQueryUsingSpecificCon(AddToDatabaseSqlRepository.AddAddPath(), Connection, new List<DatabaseParameter> { new DatabaseParameter("@path", folder) }, null);
            }
        }

        private List<AddAlbumItem> ReadExistingAlbums()
        {
            var result = new List<AddAlbumItem>();
            using (var con = GetConnection)
            {
                using (var reader = ExecuteReader(AddToDatabaseSqlRepository.GetExistingAlbums(), con, null))
                {
                    while (reader.Read())
                    {
                        // Rows are marked Unchanged so the summary loop rebuilds them from stored
                        // tracks instead of treating them as new; a null id reads as -1.
                        result.Add(new AddAlbumItem
                        {
                            AlbumId = GetDbInteger(reader, 0, -1),
                            AlbumName = GetDbString(reader, 1, ""),
                            AlbumPath = GetDbString(reader, 2, ""),
                            AlbumState = AlbumState.Unchanged
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// An album is one name in one folder (disc folders "CD1", "CD2" count as their parent).
        /// The album artist is the album artist tag (the artist without one); tracks of one album
        /// with different album artists make it a various artists album.
        /// </summary>
        private AddAlbumItem GetOrCreateAlbum(IIMAudioFile audioFile, DetailReturnValueHolder holder, List<AddAlbumItem> albums, List<AddAlbumItem> existingAlbums)
        {
            // The album folder is the file's folder, with a disc folder replaced by its shortened
            // path so all discs share one album.
            var albumPath = Path.GetDirectoryName(audioFile.ActiveFileName);
            if (FileSystemHelper.IsCDPath(albumPath))
                albumPath = FileSystemHelper.GetShortenedCdPath(albumPath);
            var albumName = holder.Album ?? string.Empty;
            // An empty album artist tag falls back to the track artist.
            var albumArtist = !string.IsNullOrEmpty(holder.AlbumArtist) ? holder.AlbumArtist : holder.Artist;

            // Compares path and name ignoring case; an empty album tag is compared as "Unknown
            // album", so it finds an album stored under that text.
            bool Matches(AddAlbumItem a) =>
                string.Equals(a.AlbumPath, albumPath, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(a.AlbumName, string.IsNullOrEmpty(albumName) ? "Unknown album" : albumName, StringComparison.OrdinalIgnoreCase);

            // Albums already used in this run are searched first, then the library's existing
            // albums.
            var album = albums.FirstOrDefault(Matches);
            if (album != null)
            {
                // Only an album created in this run can switch to various artists; a reused
                // existing album keeps its stored artist. Example: the first track with album
                // artist "A" creates the album, and a second track with "B" in the same folder and
                // name sets the various artists text and rewrites the row. Any later track whose
                // artist differs from that text runs the same update again.
                if (album.AlbumState == AlbumState.New && !string.Equals(album.AlbumArtistText, albumArtist, StringComparison.OrdinalIgnoreCase))
                {
                    album.AlbumArtistText = _generalSettings.VariousArtists;
                    album.AlbumArtists = new List<MultipleAlbumArtistHolder> { new MultipleAlbumArtistHolder { Artist = _generalSettings.VariousArtists, Command = string.Empty } };
                    ExecuteNonQueryUsingSpecificCon("UPDATE tblAlbums SET AlbumArtist=@AlbumArtist WHERE Album_ID=@albumid", Connection, new List<DatabaseParameter>
                    {
                        new DatabaseParameter("@AlbumArtist", album.AlbumArtistText),
                        new DatabaseParameter("@albumid", album.AlbumId)
                    }, null);
                }

                return album;
            }

            // A matching existing album is added to the run's list so later files find it first
            // and its summary is rebuilt at the end.
            album = existingAlbums.FirstOrDefault(Matches);
            if (album != null)
            {
                albums.Add(album);
                return album;
            }

            var albumArtists = new MultipleArtists();
            albumArtists.Populate(albumArtist, holder.AlbumArtistSortOrder, string.Empty);
            album = new AddAlbumItem
            {
                AlbumName = albumName,
                AlbumPath = albumPath,
                AlbumState = AlbumState.New,
                AddedDate = DateTime.Now,
                AlbumArtistText = albumArtist,
                AlbumArtists = albumArtists.Items.Select(x => new MultipleAlbumArtistHolder { Artist = x.Artist, Command = x.Command }).ToList(),
                AlbumVersion = holder.AlbumVersion,
                AlbumLabel = holder.AddedLabel,
                AlbumYear = holder.Year
            };
            var parameters = AddingHelpers.AddAlbumParameters();
            AddingHelpers.FillAlbumParameters(parameters, album);
            // The stored name can differ from the tag after FillAlbumParameters; reading it back
            // makes later Matches calls compare against the stored name.
            album.AlbumName = (string)parameters.ByKey("@AlbumName").Value;
            album.AlbumId = InsertAndGetId(AddToDatabaseSqlRepository.InsertAlbum(), parameters);
            albums.Add(album);
            return album;
        }

        /// <summary>
        /// Inserts on the repository connection and reads back the id the engine gave the row.
        /// </summary>
        private int InsertAndGetId(string sql, List<DatabaseParameter> parameters)
        {
            // The last-id query must run on the same connection as the insert, because each of
            // these functions reports the last id of its own connection or session.
            ExecuteNonQueryUsingSpecificCon(sql, Connection, parameters, null);

            // SQLite, MySQL and PostgreSQL each have their own last-id function; any other type
            // uses @@IDENTITY.
            var lastIdSql = Connection.DatabaseType switch
            {
                DatabaseTypes.SQLite => "SELECT last_insert_rowid()",
                DatabaseTypes.MySQL => "SELECT LAST_INSERT_ID()",
                DatabaseTypes.PostgreSQL => "SELECT lastval()",
                _ => "SELECT CAST(@@IDENTITY AS INT)"
            };
            return ExecuteScalar<int>(lastIdSql, Connection.DatabaseConnection, Connection.DatabaseType);
        }

        /// <summary>
        /// One row per subtrack of a mix, after the parent row; each gets the zero ratings of the
        /// users. Offsets are the summed lengths of the subtracks before it.
        /// </summary>
        private void AddSubtracks(IIMAudioFile audioFile, SubtrackManager subtrackManager, int detailId, int totalArtists, int albumId, string album, List<DetailRatingItem> ratings)
        {
            var parameters = AddingHelpers.AllSubtrackInsertParameters();
            // Each offset is the sum of the earlier subtrack lengths: lengths 300, 240 and 180
            // give offsets 0, 300 and 540.
            var offset = 0;
            for (var i = 0; i < subtrackManager.Subtracks.Count; i++)
            {
                var track = subtrackManager.Subtracks[i];
                AddingHelpers.FillDetailParametersFromAudioFileForSubtrack(parameters, audioFile, null, track, i, subtrackManager.Subtracks.Count,
                    detailId, totalArtists, albumId, album, offset, audioFile.ActiveFileName);
                var subtrackId = InsertAndGetId(AddToDatabaseSqlRepository.InsertNewDetailSubtrackEntity(), parameters);
                offset += track.SongLength;

                var artists = new MultipleArtists();
                // Each subtrack's own artists are linked to its own row, not to the parent row.
                artists.Populate(track.Artist, track.ArtistSortOrder, track.MultipleArtists);
                _artistDatabaseHelpers.AddMultipleArtistsToDatabaseFromAdd(subtrackId, artists);
                // Every user gets a zero rating row for each subtrack; these are written with the
                // other ratings after the loop.
                foreach (var user in _userManager.Users)
                    ratings.Add(new DetailRatingItem { DetailId = subtrackId, UserId = user.UserId, Rating = 0 });
            }
        }

        private void AddCommentsAndLyrics(List<Helium.Dal.Core.Helpers.MultipleCommentHolder> comments, Dictionary<int, string> lyrics)
        {
            // One row per gathered comment, tied to its detail id.
            foreach (var comment in comments)
            {
                ExecuteNonQueryUsingSpecificCon(AddToDatabaseSqlRepository.AddComment(), Connection, new List<DatabaseParameter>
                {
                    new DatabaseParameter("@desc", comment.Desc),
                    new DatabaseParameter("@cont", comment.Cont),
                    new DatabaseParameter("@detailId", comment.DetailId)
                }, null);
            }

            // The lyrics are keyed by detail id, so each track has at most one entry; the text is
            // inserted, then that row's lyrics flag is set.
            foreach (var item in lyrics)
            {
                ExecuteNonQueryUsingSpecificCon(AddToDatabaseSqlRepository.AddLyrics(), Connection, new List<DatabaseParameter>
                {
                    new DatabaseParameter("@detailId", item.Key),
                    new DatabaseParameter("@lyrics", item.Value)
                }, null);
                ExecuteNonQueryUsingSpecificCon(AddToDatabaseSqlRepository.UpdateHasLyrics(), Connection, new List<DatabaseParameter> { new DatabaseParameter("@detailId", item.Key) }, null);
            }
        }

        /// <summary>
        /// A picture in the tags wins over a picture file in the album folder; ProcessAlbumImageFile
        /// then copies it where the settings say and the path is stored with the album.
        /// </summary>
        private void AddAlbumPictures(List<AddAlbumItem> newAlbums, List<AddAlbumItem> albumPicturesFromTags, List<string> pictures)
        {
            // The album image folder is checked once for all albums and passed to
            // ProcessAlbumImageFile.
            var albumPicPathExists = !string.IsNullOrEmpty(_generalSettings.AlbumImageFolder) && Directory.Exists(_generalSettings.AlbumImageFolder);
            foreach (var album in newAlbums)
            {
                // A tag picture matches an album by name and either the same path or a disc folder
                // path that shortens to the album path.
                var fromTags = albumPicturesFromTags.FirstOrDefault(a =>
                    string.Equals(a.AlbumName, album.AlbumName, StringComparison.InvariantCultureIgnoreCase) &&
                    (string.Equals(a.AlbumPath, album.AlbumPath, StringComparison.InvariantCultureIgnoreCase) || FileSystemHelper.IsCDPath(a.AlbumPath) && string.Equals(FileSystemHelper.GetShortenedCdPath(a.AlbumPath), album.AlbumPath, StringComparison.InvariantCultureIgnoreCase)));
                if (fromTags != null)
                {
                    album.LocatedPicture = fromTags.LocatedPicture;
                    album.PictureFromTags = true;
                }
                else
                {
                    // Otherwise the first picture file in the album's own folder wins, in
                    // case-insensitive name order, so "back.jpg" comes before "Front.jpg"; null
                    // when the folder has none.
                    album.LocatedPicture = pictures
                        .Where(p => string.Equals(Path.GetDirectoryName(p), album.AlbumPath, StringComparison.InvariantCultureIgnoreCase))
                        .OrderBy(p => p, StringComparer.OrdinalIgnoreCase)
                        .FirstOrDefault();
                }

                AddingHelpers.ProcessAlbumImageFile(album.LocatedPicture, album, albumPicPathExists, _pictureManager, _generalSettings, Log);

                // LocatedPicture is read after ProcessAlbumImageFile, so the stored path is the
                // one that call left; albums without a picture are not updated.
                if (!string.IsNullOrEmpty(album.LocatedPicture))
                {
                    ExecuteNonQueryUsingSpecificCon(UpdateDetailSqlRepository.UpdateAlbumPicture(), Connection, new List<DatabaseParameter>
                    {
                        new DatabaseParameter("@filename", album.LocatedPicture),
                        new DatabaseParameter("@albumid", album.AlbumId)
                    }, null);
                }
            }
        }

        /// <summary>
        /// Every user gets a zero rating for the albums added in this run (still flagged new);
        /// then the new flag is cleared.
        /// </summary>
        private void CreateAlbumRatings()
        {
            // Must run before the new flag is cleared, because the rating rows are made for albums
            // still flagged new.
            foreach (var user in _userManager.Users)
            {
                ExecuteNonQueryUsingSpecificCon(AddToDatabaseSqlRepository.CreateAlbumRating(), Connection, new List<DatabaseParameter> { new DatabaseParameter("@user_id", user.UserId) }, null);
            }

            // Cleared only after every user's ratings exist, so a later run does not give these
            // albums ratings again.
            ExecuteNonQueryUsingSpecificCon(AddToDatabaseSqlRepository.ClearIsNewAlbum(), Connection, null, null);
        }
    }
}
