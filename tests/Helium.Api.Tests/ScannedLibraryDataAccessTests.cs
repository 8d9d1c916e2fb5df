/*
 * Builds a new library database, writes three tagged MP3s into a Music folder next to it, and
 * scans them in through the add-to-database repository. The data-access classes the API uses are
 * then checked against what was scanned. ScannedLibraryAsync first loads the users from tblUser
 * into a UserManager, because the tag factory and the scan both need the default user, and then
 * calls ScanAsync, which returns the music folder. Each test owns its LibraryDatabase and disposes
 * it, so no state is shared between tests. Collaborators these tests don't use are passed as null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Constants;
using Helium.Abstractions.Interfaces;
using Helium.Api.Dal.Core;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Dal.Core.Repositories.Base;
using Helium.Models;
using Helium.Tests.Shared;
using Streamer.Models.Api;
using ZalreLia;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using ZalreLia.Mocks;

namespace Helium.Api.Tests
{
    /// <summary>
    /// The data access on a library the library scan filled from tagged MP3 files, as the API
    /// reads it after the desktop (or the /hubs/db scan) added the files.
    /// </summary>
    public class ScannedLibraryDataAccessTests
    {
        /// <summary>
        /// Keeps only errors, so a failed scan can put them in its assertion message; every other
        /// level is dropped.
        /// </summary>
        private sealed class Log : IImLog
        {
            public List<string> Errors { get; } = new List<string>();
            public void Trace(string message) { }
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Warning(string message) { }
            public void Error(string message) => Errors.Add(message);
            public void Error(string message, Exception exception, bool report = false) => Errors.Add(message + " " + exception);
            public void Error(string message, Exception exception, Dictionary<string, string> props) => Errors.Add(message + " " + exception);
        }

        /// <summary>
        /// Settings read by the scan and picture code: empty image folders, a thumbnail cache in
        /// the temp folder, and unavailable files removed on update.
        /// </summary>
        private sealed class GeneralSettings : IGeneralSettings
        {
            public string VariousArtists { get; set; } = "Various Artists";
            public string AlbumImageFolder { get; set; } = string.Empty;
            public string ArtistImageFolder { get; set; } = string.Empty;
            public string ImageCacheFolder { get; set; } = Path.GetTempPath();
            public int ThumbnailCacheWidth { get; set; } = 256;
            public int ThumbnailCacheHeightAlbums { get; set; } = 256;
            public int ThumbnailCacheHeightArtists { get; set; } = 256;
            public int ThumbnailCacheHeightLabels { get; set; } = 256;
            public bool CropThumbnails { get; set; }
            public bool UseSortOrder { get; set; }
            public bool AvoidSortOrderUpdate { get; set; }
            public string StoredArtistSortOrder { get; set; } = string.Empty;
            public bool ExtendedLogging { get; set; }
            public bool ForceCopyAlbumPicturesDuringAdd { get; set; }
            public bool CopyPicturesToAlbumFolder { get; set; }
            public bool UpdateLibraryForceSync { get; set; }
            public bool UpdateLibraryRemoveUnavailable { get; set; } = true;
            public bool UpdateLibraryRemoveUnavailableRoots { get; set; }
            public bool UseLightTheme { get; set; }
            public bool DisableTrackTelemetry { get; set; }
        }

        /// <summary>
        /// Supplies the repositories with the id of the user they act for; ScanAsync sets it to the
        /// default user.
        /// </summary>
        private sealed class CurrentUser : ICurrentUser
        {
            public int UserId { get; set; }
        }

        /// <summary>
        /// Writes the MP3s (a few silent frames, tagged through the tag library) and scans the
        /// music folder into the library database the way the API's add-to-database service does.
        /// </summary>
        private static async Task<string> ScanAsync(LibraryDatabase db, IMAudioFileFactory factory, UserManager userManager, Log log)
        {
            // The Music folder sits next to the database file, wherever LibraryDatabase puts that
            // file.
            var music = Path.Combine(Path.GetDirectoryName(db.ConnectionData.Filename), "Music");
            // Creates the folder, writes forty copies of one 417-byte frame whose first four bytes
            // are set and the rest left zero, and then tags the file.
            void Mp3(string relativePath, string title, string artist, string album, string genre, int track)
            {
                var path = Path.Combine(music, relativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var frame = new byte[417];
                frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90; frame[3] = 0x04;
                using (var stream = File.Create(path))
                {
                    for (var i = 0; i < 40; i++)
                        stream.Write(frame, 0, frame.Length);
                }
                // Tags are set as ID3v2, with the album artist equal to the artist.
                var audioFile = (IMAudioFile)factory.Load(path);
                audioFile.CopyActiveTagTypeToId3V2();
                audioFile.SetTitle(title);
                audioFile.SetArtist(artist);
                audioFile.SetAlbum(album);
                audioFile.SetAlbumArtist(artist);
                audioFile.SetGenre(genre);
                audioFile.SetTrack(ImTrackNumber.Create(track, 0));
                // The tags are saved to a cache file beside the Music folder and then written from
                // it into a freshly loaded copy of the file, which is what puts them on disk;
                // every call reuses the same cache path.
                var cache = Path.Combine(music, "..", "cache.id32");
                audioFile.SaveId3V2CacheAsFile(cache, true);
                ((IMAudioFile)factory.Load(path)).WriteTagsToFile(path, cache, string.Empty, string.Empty, false);
            }

            // Two Rock tracks on Album One by Artist A and one Jazz track on Album Two by Artist
            // B; every count the tests expect follows from these three.
            Mp3("Artist A/Album One/01.mp3", "First", "Artist A", "Album One", "Rock", 1);
            Mp3("Artist A/Album One/02.mp3", "Second", "Artist A", "Album One", "Rock", 2);
            Mp3("Artist B/Album Two/01.mp3", "Third", "Artist B", "Album Two", "Jazz", 1);

            // Audio files and pictures are listed separately with their own filters, and both
            // lists are passed to the add.
            var scan = new RecursiveScan();
            var files = scan.RecursiveScanPath(music, FileFilterConstants.AllAudioFilesFilterList);
            var pictures = scan.RecursiveScanPath(music, FileFilterConstants.AllPictureFilesFilterList);

            // One connection is shared by every repository built below and is disposed once the
            // add returns.
            var connection = new Connection(db.ConnectionData, db.Props, log, true);
            var extendedLogging = new TestLogging();
            var settings = new GeneralSettings();
            var databaseHelpers = new DatabaseHelpers(db.ConnectionData);
            // The repositories that take currentUser act for the default user, the same user the
            // tests read as.
            var currentUser = new CurrentUser { UserId = userManager.GetDefaultUser().UserId };
            var artistDatabaseHelpers = new ArtistDatabaseHelpers(databaseHelpers);
            var updateDatabase = new UpdateDatabaseRepository(connection, log, databaseHelpers,
                new GenreRepository(connection, log, extendedLogging), new LabelRepository(connection, log, databaseHelpers, extendedLogging), extendedLogging);
            var artistUpdater = new ArtistUpdaterRepository(connection, log, new PictureCacheHelper(settings, null, log), artistDatabaseHelpers,
                userManager, settings, currentUser, databaseHelpers, extendedLogging);
            var albumSummary = new AlbumSummaryUpdaterRepository(connection, databaseHelpers, currentUser, settings, log, extendedLogging);
            var add = new AddToDatabaseRepository(connection, log, extendedLogging, databaseHelpers, artistDatabaseHelpers, updateDatabase,
                artistUpdater, albumSummary, factory, new TestTagSettings { UserManager = userManager }, settings, userManager, new PictureManager(settings, null, log));
            // The Music folder is the only root the files are added under.
            var result = await add.AddFilesToDatabase(new[] { music }, files, pictures, -1);
            connection.Dispose();
            // On failure the collected errors become the assertion message.
            Assert.True(result.OkResult, string.Join("\n", log.Errors));
            return music;
        }

        /// <summary>
        /// A new library database with the three scanned tracks; returns the music folder and the
        /// default user.
        /// </summary>
        private static async Task<(string Music, TestHeliumUser User)> ScannedLibraryAsync(LibraryDatabase db)
        {
            var log = new Log();
            var userManager = new UserManager();
            var dataAccess = new DataAccessBase(db.ConnectionData, db.Props);
            // Users are read straight from tblUser so the UserManager knows the default user
            // before any tagging; DefaultUser is stored as an integer, with 1 marking the default.
            var users = new List<TagUser>();
            using (var connection = dataAccess.GetConnection())
            using (var reader = dataAccess.ExecuteReader("SELECT User_ID, UserName, VisualName, DefaultUser FROM tblUser", connection))
            {
                while (reader.Read())
                    users.Add(new TagUser { UserId = reader.GetInt32(0), UserName = reader.GetString(1), VisualName = reader.GetString(2), IsDefault = reader.GetInt32(3) == 1 });
            }
            userManager.Populate(users);
            // The factory and its tag settings share this UserManager with the scan.
            var factory = new IMAudioFileFactory(new TestTagSettings { UserManager = userManager }, new CustomFieldMapper(), null);

            var music = await ScanAsync(db, factory, userManager, log);
            // Only the default user's id is carried into the tests.
            return (music, new TestHeliumUser { Id = userManager.GetDefaultUser().UserId });
        }

        [Fact]
        public async Task ScannedTracksAlbumsArtistsAndFoldersAreReadThroughTheDataAccess()
        {
            using var db = new LibraryDatabase();
            var (music, user) = await ScannedLibraryAsync(db);
            var dataAccess = new DataAccessBase(db.ConnectionData, db.Props);
            var helpers = new DatabaseHelpers(db.ConnectionData);
            var repository = new RepositoryBaseNew(db.ConnectionData, null);
            var tracks = new TrackDataAccess(dataAccess, user, null, helpers, null, null, null);
            var albums = new AlbumDataAccess(repository, tracks, null, user, helpers);
            var artists = new ArtistDataAccess(repository, user, helpers);
            var general = new GeneralDataAccess(dataAccess);

            // Sorting by title makes allAlbums[0] Album One.
            var allAlbums = (await albums.GetAll()).OrderBy(a => a.Title).ToList();
            Assert.Equal(new[] { "Album One", "Album Two" }, allAlbums.Select(a => a.Title));
            // GetByAlbum returns the tracks in track-number order: First, then Second.
            Assert.Equal(new[] { "First", "Second" }, tracks.GetByAlbum(allAlbums[0].Id).Select(t => t.Title));
            // The scan has just run, so Album One counts as added in the current year.
            Assert.Contains(allAlbums[0].Id, await albums.GetAlbumsByAddedYear(DateTime.Now.Year));

            Assert.Equal(3, tracks.GetAll().Count());
            // Per-track genre and artist maps keyed by track id; Single fails if any track has
            // more than one genre or artist.
            Assert.Equal(new[] { "Rock", "Rock", "Jazz" }, tracks.GetMultipleGenres2().OrderBy(g => g.Key).Select(g => g.Value.Single().Name));
            Assert.Equal(new[] { "Artist A", "Artist A", "Artist B" }, tracks.GetMultipleArtists2().OrderBy(a => a.Key).Select(a => a.Value.Single().Name));

            // Value throws when no artist has that name.
            var artistA = artists.GetArtistIdByName("Artist A").Value;
            Assert.Equal("Artist A", (await artists.GetDetailsAsync(artistA)).ArtistName);
            Assert.Equal(2, tracks.GetIdListByArtistId(artistA).Count);

            // Every album and artist name starts with A, so A is the only letter, and
            // GetIdListByLetter returns every album.
            Assert.Equal(new[] { "A" }, await albums.GetLetters());
            Assert.Equal(allAlbums.Select(a => a.Id).OrderBy(i => i), (await albums.GetIdListByLetter("A")).OrderBy(i => i));
            Assert.Equal(new[] { "A" }, artists.GetLetters());
            // Both artists start with A, so two distinct ids come back.
            Assert.Equal(2, artists.GetByLetter("A").Distinct().Count());

            var statistics = new StatisticsDataAccess(repository, user);
            // Top genres come back as (name, count) pairs, most tracks first: Rock with two
            // tracks, then Jazz with one.
            Assert.Equal(new[] { "Rock:2", "Jazz:1" }, statistics.GetTopGenres().Select(g => g.Item1 + ":" + g.Item2));

            var files = general.GetAllFiles();
            // Files are stored under full paths built from the music folder.
            Assert.Contains(Path.Combine(music, "Artist B", "Album Two", "01.mp3"), files);
            Assert.Equal(3, general.GetDbInfo().TracksCount);

            var folders = new FolderDataAccess(dataAccess);
            // GetFoldersByPath lists the subfolders one level under the path it is given: first
            // the two artist folders, then Artist A's single album folder.
            var artistFolders = folders.GetFoldersByPath(music);
            Assert.Equal(new[] { "Artist A", "Artist B" }, artistFolders.Select(f => f.Name).OrderBy(n => n));
            var albumFolder = folders.GetFoldersByPath(artistFolders.Single(f => f.Name == "Artist A").Path).Single();
            // Both Album One tracks are in that album folder.
            Assert.Equal(2, tracks.GetIdListByFolder(albumFolder.Path).Count);
        }

        [Fact]
        public async Task AlbumsByArtistGenreYearAndSearchAndFavouritesAndRatingsReadBack()
        {
            using var db = new LibraryDatabase();
            var (_, user) = await ScannedLibraryAsync(db);
            var dataAccess = new DataAccessBase(db.ConnectionData, db.Props);
            var helpers = new DatabaseHelpers(db.ConnectionData);
            var repository = new RepositoryBaseNew(db.ConnectionData, null);
            var tracks = new TrackDataAccess(dataAccess, user, null, helpers, null, null, null);
            var albums = new AlbumDataAccess(repository, tracks, null, user, helpers);
            var artists = new ArtistDataAccess(repository, user, helpers);
            var albumOne = (await albums.GetAll()).Single(a => a.Title == "Album One").Id;
            var artistA = artists.GetArtistIdByName("Artist A").Value;
            // The Rock genre id is read with plain SQL on tblGenres, by name.
            var rock = dataAccess.ExecuteScalarAsInt("SELECT Genre_ID FROM tblGenres WHERE GenreName = 'Rock'");
            var first = tracks.GetIdListByTitle("First").Single();

            // Distinct collapses repeated ids, so each lookup checks only which albums or artists
            // match: Album One and Artist A.
            Assert.Equal(new[] { albumOne }, await albums.GetReleasesByArtistId(artistA));
            Assert.Equal(new[] { albumOne }, (await albums.GetByGenre(rock)).Distinct());
            Assert.Equal(new[] { albumOne }, (await albums.GetIdListBySearch("Album O")).Distinct());
            Assert.Equal(new[] { artistA }, artists.GetByGenre(rock).Distinct());
            Assert.Equal(new[] { "Album One" }, (await albums.GetReleasesByArtistName("Artist A")).Select(a => a.Title));

            // GetByExpression matches the start of a title. The complex search finds both Album
            // One tracks even though the words are in reverse order. The search-text lookup
            // matches inside a title ('irs' finds First).
            Assert.Equal(new[] { first }, tracks.GetByExpression("Fir", new Helium.Api.Models.Entities.Filters.SearchTrackFilter()).Distinct());
            Assert.Equal(new[] { "First", "Second" }, tracks.GetByExpressionWithComplexSearch("one album", new Helium.Api.Models.Entities.Filters.SearchTrackFilter())
                .Distinct().Select(id => tracks.Get(id).Title).OrderBy(t => t));
            Assert.Equal(new[] { first }, tracks.GetIdListBySearchText("irs"));

            // artists.SetRating takes the rating before the id, the reverse of tracks.SetRating.
            await albums.SetFavourite(albumOne, true);
            artists.SetFavourite(artistA, true);
            tracks.SetFavourite(first, true);
            tracks.SetRating(first, 4);
            artists.SetRating(4, artistA);

            Assert.Equal(new[] { albumOne }, await albums.GetIdListByFavourite());
            Assert.Equal(new[] { "Artist A" }, artists.GetFavouriteArtists().Select(a => a.Name));
            Assert.Equal(new[] { first }, tracks.GetIdListByFavourite());
            Assert.True(tracks.Get(first).IsFavourite);
            // The stored rating is read back rather than assumed, so the lookup uses whatever
            // value SetRating stored.
            Assert.Equal(new[] { first }, tracks.GetIdListByRating(tracks.Get(first).Rating));
            // After First is rated, the album rating must come out positive, and the artist rating
            // set above must also read back positive.
            Assert.True(await albums.UpdateAlbumRating(albumOne) > 0);
            Assert.True((await artists.GetByIdList(new[] { artistA })).Single().Rating > 0);
        }

        [Fact]
        public async Task CleaningTheDatabaseEmptiesTheScannedLibrary()
        {
            using var db = new LibraryDatabase();
            await ScannedLibraryAsync(db);
            var dataAccess = new DataAccessBase(db.ConnectionData, db.Props);
            var general = new GeneralDataAccess(dataAccess);

            // After the clean, the track, album and artist counts and the file list must be empty,
            // and the connection must still work.
            general.CleanDatabase();

            var info = general.GetDbInfo();
            Assert.Equal((0, 0, 0), (info.TracksCount, info.AlbumsCount, info.ArtistsCount));
            Assert.Empty(general.GetAllFiles());
            Assert.True(general.TestConnection());
        }
    }
}
