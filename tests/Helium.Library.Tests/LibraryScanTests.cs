/*
 * Runs library scans against a real database built by TestLibrary. MakeMusic writes tagged files
 * into the music folder, and AddAll finds and adds them. Column reads any query back as
 * pipe-joined strings, so whole tables are compared in one assert. Rescan tests add a library
 * first, change files on disk, then call PerformUpdate, whose result lists the new files for
 * AddFilesToDatabase. Each test makes and disposes its own TestLibrary, so no state passes between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Constants;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Tests;

namespace Helium.Library.Tests
{
    /// <summary>
    /// Jobs: scan a folder of tagged files into a new library database; change a tag and a file
    /// and rescan.
    /// </summary>
    public class LibraryScanTests
    {
        /// <summary>
        /// Two albums (one with a picture file beside it), one multi-artist track, a text file and
        /// a file named .mp3 that is no audio.
        /// </summary>
        private static void MakeMusic(TestLibrary library)
        {
            library.Mp3("Album One/01.mp3", new Tag { Title = "First", Artist = "Artist A", AlbumArtist = "Artist A", Album = "Album One", Genre = "Rock", Track = 1 });
            library.Mp3("Album One/02.mp3", new Tag { Title = "Second", Artist = "Artist A", AlbumArtist = "Artist A", Album = "Album One", Genre = "Rock", Track = 2 });
            // A small cover.jpg beside Album One makes it the only album with an AlbumPicturePath.
            File.WriteAllBytes(Path.Combine(library.MusicFolder, "Album One", "cover.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            library.Mp3("Album Two/01.mp3", new Tag { Title = "Third", Artist = "Artist B", AlbumArtist = "Artist B", Album = "Album Two", Genre = "Jazz", Track = 1 });
            // MultipleArtists lists the artists and the join word between pipes. The scan stores
            // two ordered artist links, and Artist C appears only here.
            library.Mp3("Album Two/02.mp3", new Tag { Title = "Duet", Artist = "Artist B", AlbumArtist = "Artist B", Album = "Album Two", Genre = "Jazz", Track = 2, MultipleArtists = "|Artist B|feat.|Artist C|" });
            File.WriteAllText(Path.Combine(library.MusicFolder, "Album Two", "notes.txt"), "liner notes");
            // Named .mp3, so the folder scan picks it up, but it fails when read. The text file is
            // not picked up at all.
            File.WriteAllText(Path.Combine(library.MusicFolder, "Album Two", "broken.mp3"), "this is not audio");
        }

        private static async Task<AddToDatabaseResult> AddAll(TestLibrary library, List<string> files = null)
        {
            // ScanFolder returns audio paths and picture paths separately. Scanner returns an
            // adder and an updater.
            var (found, pictures) = library.ScanFolder();
            var (add, _) = library.Scanner();
            // The file list defaults to every file found. The music folder is passed as a root
            // alongside it.
            return await add.AddFilesToDatabase(new[] { library.MusicFolder }, files ?? found, pictures, -1);
        }

        private static List<string> Column(RepositoryBase repository, string sql)
        {
            var result = new List<string>();
            // Opens its own connection from the repository's settings and disposes it after
            // reading.
            using var connection = new Helium.Dal.Core.Connection(repository.Connection.ConnectionData, repository.ConnectionProps, null, true);
            using var reader = repository.ExecuteReader(sql, connection, null);
            while (reader.Read())
                result.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "" : Convert.ToString(reader.GetValue(i)))));
            return result;
        }

        [Fact]
        public async Task Scan_fills_a_new_library_database_with_tracks_albums_artists_and_genres()
        {
            using var library = new TestLibrary();
            await ScanFillsTheLibrary(library);
        }

        /// <summary>
        /// The same scan on MariaDB, into a database whose name has capitals. .ci/setup-mariadb.sh starts
        /// MariaDB with lower_case_table_names=1, so names compare as on MySQL for Windows.
        /// </summary>
        [MariaDbFact]
        public async Task Scan_fills_a_new_MariaDB_library_database_with_a_mixed_case_name()
        {
            using var database = TestDatabase.MariaDb();
            // A mixed-case prefix with a random suffix gives each run its own database.
            database.ConnectionData.Database = "Helium_Test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using var library = new TestLibrary(database.ConnectionData);
            await ScanFillsTheLibrary(library);
        }

        private static async Task ScanFillsTheLibrary(TestLibrary library)
        {
            MakeMusic(library);

            var result = await AddAll(library);

            // If the scan fails, the error log lines become the assert message.
            Assert.True(result.OkResult, string.Join("\n", library.Log.Errors));
            // Four, not five: broken.mp3 is found but not added.
            Assert.Equal(4, result.FilesAdded);
            var repository = library.Repository();
            Assert.Equal(new[] { "Duet|Artist B|Album Two", "First|Artist A|Album One", "Second|Artist A|Album One", "Third|Artist B|Album Two" },
                Column(repository, "SELECT d.title, d.artist, a.AlbumName FROM tblDetail d INNER JOIN tblAlbums a ON a.Album_ID = d.Album_ID ORDER BY d.title"));
            // TotalItems counts the tracks per album. Album Two has no picture, so its path is
            // empty.
            Assert.Equal(new[] { "Album One|Artist A|2|" + Path.Combine(library.MusicFolder, "Album One", "cover.jpg"), "Album Two|Artist B|2|" },
                Column(repository, "SELECT AlbumName, AlbumArtist, TotalItems, AlbumPicturePath FROM tblAlbums ORDER BY AlbumName"));
            Assert.Equal(new[] { "Artist A", "Artist B", "Artist C" }, Column(repository, "SELECT ArtistName FROM tblArtists ORDER BY ArtistName"));
            // The featured artist is linked to Duet as order 2, after the main artist. The join
            // word is not stored as an artist.
            Assert.Equal(new[] { "1|Artist B", "2|Artist C" }, Column(repository,
                "SELECT x.OrderNumber, a.ArtistName FROM tblArtist_x_Detail x INNER JOIN tblArtists a ON a.Artist_ID = x.Artist_ID " +
                "INNER JOIN tblDetail d ON d.Detail_ID = x.Detail_ID WHERE d.title = 'Duet' ORDER BY x.OrderNumber"));
            Assert.Equal(new[] { "Jazz|2", "Rock|2" }, Column(repository,
                "SELECT g.GenreName, COUNT(x.Detail_ID) FROM tblGenres g INNER JOIN tblGenre_x_Detail x ON x.Genre_ID = g.Genre_ID GROUP BY g.GenreName ORDER BY g.GenreName"));
            Assert.Equal(new[] { library.MusicFolder }, Column(repository, "SELECT Path FROM tblAddPaths"));
            // One rating row per added track.
            Assert.Equal(new[] { "4" }, Column(repository, "SELECT COUNT(*) FROM tblRating"));
        }

        [Fact]
        public async Task A_file_that_is_not_audio_is_skipped_and_noted_in_the_error_log()
        {
            using var library = new TestLibrary();
            MakeMusic(library);
            var (files, pictures) = library.ScanFolder();
            var (add, _) = library.Scanner();

            var result = await add.AddFilesToDatabase(new[] { library.MusicFolder }, files, pictures, -1);

            // The folder scan leaves out the .txt file but keeps broken.mp3, so the failure
            // happens while adding.
            Assert.DoesNotContain(files, f => f.EndsWith("notes.txt"));
            Assert.Contains(files, f => f.EndsWith("broken.mp3"));
            Assert.Equal(4, result.FilesAdded);
            Assert.True(add.AnyErrors);
            Assert.Contains("broken.mp3", File.ReadAllText(add.ErrorLogFilename));
            Assert.Empty(Column(library.Repository(), "SELECT filename FROM tblDetail WHERE filename = 'broken.mp3'"));
        }

        [Fact]
        public async Task Rescan_after_a_tag_and_the_files_changed_updates_the_library()
        {
            using var library = new TestLibrary();
            MakeMusic(library);
            await AddAll(library);

            var retagged = Path.Combine(library.MusicFolder, "Album One", "01.mp3");
            library.WriteTag(retagged, new Tag { Title = "First (remastered)", Artist = "Artist A", AlbumArtist = "Artist A", Album = "Album One", Genre = "Blues", Track = 1 });
            // Moving the write time a minute ahead makes the rescan see it as newer than the
            // stored one. The next test keeps it unchanged instead.
            File.SetLastWriteTime(retagged, DateTime.Now.AddMinutes(1));
            // The track of the deleted file must disappear from the library.
            File.Delete(Path.Combine(library.MusicFolder, "Album Two", "01.mp3"));
            var added = library.Mp3("Album Two/03.mp3", new Tag { Title = "Fourth", Artist = "Artist D", AlbumArtist = "Artist B", Album = "Album Two", Genre = "Jazz", Track = 3 });

            var (add, update) = library.Scanner();
            // PerformUpdate handles changed and deleted files itself and returns only the files
            // new to the library. null means no queue check.
            var newFiles = await update.PerformUpdate(new List<string> { library.MusicFolder }, FileFilterConstants.AllAudioFilesFilterList, null);
            // broken.mp3 was never stored, so it comes back as new on every rescan and is filtered
            // out before adding.
            await add.AddFilesToDatabase(new[] { library.MusicFolder }, newFiles.Where(f => !f.EndsWith("broken.mp3")), new List<string>(), -1);

            Assert.Equal(new[] { added }, newFiles.Where(f => !f.EndsWith("broken.mp3")));
            var repository = library.Repository();
            Assert.Equal(new[] { "Duet", "First (remastered)", "Fourth", "Second" }, Column(repository, "SELECT title FROM tblDetail ORDER BY title"));
            // Genres are selected by folder path. The retagged track now links Blues, and the
            // other Album One track keeps Rock.
            Assert.Equal(new[] { "Blues", "Rock" }, Column(repository,
                "SELECT g.GenreName FROM tblGenres g INNER JOIN tblGenre_x_Detail x ON x.Genre_ID = g.Genre_ID INNER JOIN tblDetail d ON d.Detail_ID = x.Detail_ID " +
                "WHERE d.path = '" + Path.Combine(library.MusicFolder, "Album One") + "' ORDER BY g.GenreName"));
            // Album Two still has two tracks: Third is gone and Fourth was added.
            Assert.Equal(new[] { "Album Two|2" }, Column(repository,
                "SELECT a.AlbumName, COUNT(d.Detail_ID) FROM tblAlbums a INNER JOIN tblDetail d ON d.Album_ID = a.Album_ID WHERE a.AlbumName = 'Album Two' GROUP BY a.AlbumName"));
            // Fourth's artist is new and gets its own row.
            Assert.Contains("Artist D", Column(repository, "SELECT ArtistName FROM tblArtists"));
        }

        /// <summary>
        /// A file whose write time is not more than a second newer than the stored one is not
        /// re-read, even if its tag changed.
        /// </summary>
        [Fact]
        public async Task Rescan_leaves_a_file_whose_write_time_did_not_move_on()
        {
            using var library = new TestLibrary();
            var path = library.Mp3("Album/01.mp3", new Tag { Title = "Old", Artist = "A", Album = "Album", Genre = "Rock", Track = 1 });
            var written = File.GetLastWriteTime(path);
            await AddAll(library);

            library.WriteTag(path, new Tag { Title = "New", Artist = "A", Album = "Album", Genre = "Rock", Track = 1 });
            // Restoring the old write time makes the file look unchanged, so the new tag is never
            // read.
            File.SetLastWriteTime(path, written);
            var (_, update) = library.Scanner();
            await update.PerformUpdate(new List<string> { library.MusicFolder }, FileFilterConstants.AllAudioFilesFilterList, null);

            Assert.Equal(new[] { "Old" }, Column(library.Repository(), "SELECT title FROM tblDetail"));
        }

        /// <summary>
        /// New files that are already queued elsewhere are not reported for adding.
        /// </summary>
        [Fact]
        public async Task Rescan_does_not_report_new_files_that_are_queued()
        {
            using var library = new TestLibrary();
            library.Mp3("Album/01.mp3", new Tag { Title = "One", Artist = "A", Album = "Album", Track = 1 });
            await AddAll(library);
            var queued = library.Mp3("Album/02.mp3", new Tag { Title = "Two", Artist = "A", Album = "Album", Track = 2 });
            var free = library.Mp3("Album/03.mp3", new Tag { Title = "Three", Artist = "A", Album = "Album", Track = 3 });

            var (_, update) = library.Scanner();
            // The predicate marks a file as queued elsewhere, and matching files are left out of
            // the result.
            var newFiles = await update.PerformUpdate(new List<string> { library.MusicFolder }, FileFilterConstants.AllAudioFilesFilterList, f => f == queued);

            Assert.Equal(new[] { free }, newFiles);
        }

        /// <summary>
        /// With unavailable roots removed, a missing root whose name is the start of a synced
        /// sibling folder (Mus beside Music) takes none of the sibling's tracks with it.
        /// </summary>
        [Fact]
        public async Task Rescan_with_a_missing_root_keeps_the_tracks_of_a_sibling_folder_that_shares_its_prefix()
        {
            using var library = new TestLibrary();
            library.Mp3("Album/01.mp3", new Tag { Title = "One", Artist = "A", Album = "Album", Track = 1 });
            await AddAll(library);
            // Turns on removal of tracks under roots that are unavailable during this update.
            library.Settings.UpdateLibraryRemoveUnavailableRoots = true;

            var (_, update) = library.Scanner();
            // Mus does not exist on disk, and its path is a prefix of the music folder's path. The
            // music folder's track must survive the removal.
            await update.PerformUpdate(new List<string> { library.MusicFolder, Path.Combine(library.Folder, "Mus") }, FileFilterConstants.AllAudioFilesFilterList, null);

            Assert.Equal(new[] { "One" }, Column(library.Repository(), "SELECT title FROM tblDetail"));
        }
    }
}
