/*
 * Builds a throwaway music library for integration tests: a unique temp folder with a Music
 * subfolder, a newly created database and the scan's repositories, all sharing one log, one
 * settings object and one user manager. The constructor creates the database first, then reads
 * tblUser into UserManager, so Scanner() can pick the default user. Mp3 writes synthetic files
 * under MusicFolder and tags them through WriteTag, ScanFolder lists them, and Scanner returns an
 * add repository and an update repository that share a single connection. Every connection opened
 * through NewConnection is tracked, and Dispose closes them all, clears the pool and deletes the
 * whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Dal.Core.Repositories.Base;
using Helium.Models;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using ZalreLia.Mocks;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Library.Tests
{
    /// <summary>
    /// Keeps what the code logs, so a failing test can show it.
    /// </summary>
    public sealed class TestLog : IImLog
    {
        /// <summary>
        /// Only the Error overloads record anything; the other levels are dropped. The exception
        /// overloads append the exception text after a space and ignore the report flag and the
        /// props.
        /// </summary>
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
    /// Every switch starts off except UpdateLibraryRemoveUnavailable. The image cache goes to the
    /// system temp path, and all thumbnail sizes are 256.
    /// </summary>
    public sealed class TestGeneralSettings : IGeneralSettings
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

    public sealed class TestCurrentUser : ICurrentUser
    {
        /// <summary>
        /// Starts at 0; Scanner() sets it to the default user's id.
        /// </summary>
        public int UserId { get; set; }
    }

    /// <summary>
    /// One tag to write into a test file.
    /// </summary>
    public sealed class Tag
    {
        /// <summary>
        /// Text fields start empty rather than null, so WriteTag passes empty strings for anything
        /// a test leaves unset. Track starts at 0.
        /// </summary>
        public string Title = string.Empty;
        public string Artist = string.Empty;
        public string Album = string.Empty;
        public string AlbumArtist = string.Empty;
        public string Genre = string.Empty;
        public string MultipleArtists = string.Empty;
        public int Track;
    }

    /// <summary>
    /// A temp folder with a new library database (SQLite unless given other connection data; created
    /// by CreateDatabaseRepository, as the desktop's CreateDatabaseBusiness does) and the scan's
    /// repositories wired the way the web API registers them.
    /// </summary>
    public sealed class TestLibrary : IDisposable
    {
        public string Folder { get; }
        public string MusicFolder { get; }
        public ConnectionData ConnectionData { get; }
        public TestConnectionProps Props { get; } = new TestConnectionProps();
        public TestLog Log { get; } = new TestLog();
        public TestGeneralSettings Settings { get; } = new TestGeneralSettings();
        public TestTagSettings TagSettings { get; } = new TestTagSettings();
        public UserManager UserManager { get; } = new UserManager();
        public IMAudioFileFactory Factory { get; }

        /// <summary>
        /// Holds every Connection made by NewConnection, including those opened inside Repository()
        /// and Scanner(). Nothing is removed until Dispose, which closes them all at once.
        /// </summary>
        private readonly List<IDisposable> _connections = new List<IDisposable>();

        public TestLibrary(ConnectionData connectionData = null)
        {
            // The "N" format gives 32 hex digits without hyphens, so two instances never share a
            // folder.
            Folder = Path.Combine(Path.GetTempPath(), "helium-library-" + Guid.NewGuid().ToString("N"));
            MusicFolder = Path.Combine(Folder, "Music");
            Directory.CreateDirectory(MusicFolder);
            // The default SQLite file sits inside Folder, so deleting Folder in Dispose removes it
            // too.
            ConnectionData = connectionData ?? new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = Path.Combine(Folder, "default.db") };
            // TagSettings gets the user manager before the factory is built from it. The manager
            // is still empty at this point and is only filled at the end of the constructor.
            TagSettings.UserManager = UserManager;
            Factory = new IMAudioFileFactory(TagSettings, new CustomFieldMapper(), null);

            // The database must exist before the user query below can read from it.
            TestLibraryDatabase.Create(ConnectionData, Props);

            var users = new List<TagUser>();
            // Repository() and the explicit NewConnection() each open a tracked connection, so
            // this read opens two. DefaultUser counts as default only when it equals 1.
            using (var reader = Repository().ExecuteReader("SELECT User_ID, UserName, VisualName, DefaultUser FROM tblUser", NewConnection(), null))
            {
                while (reader.Read())
                    users.Add(new TagUser { UserId = reader.GetInt32(0), UserName = reader.GetString(1), VisualName = reader.GetString(2), IsDefault = reader.GetInt32(3) == 1 });
            }
            // Scanner() calls GetDefaultUser, so it relies on this step having run.
            UserManager.Populate(users);
        }

        public Connection NewConnection()
        {
            var connection = new Connection(ConnectionData, Props, Log, true);
            _connections.Add(connection);
            return connection;
        }

        /// <summary>
        /// Each call opens a new tracked connection of its own.
        /// </summary>
        public RepositoryBase Repository() => new RepositoryBase(NewConnection(), Log, new TestLogging(), Props, null);

        /// <summary>
        /// The track updater that the last Scanner() gave its update pass.
        /// </summary>
        public UpdateDetailRepository UpdateDetail { get; private set; }

        /// <summary>
        /// Every repository here shares one connection. Each dependency is built before the
        /// repositories that take it, and updateDatabase is passed to UpdateDetailRepository twice.
        /// Call this only after the constructor has populated the user manager.
        /// </summary>
        public (AddToDatabaseRepository Add, UpdateLibraryRepository Update) Scanner()
        {
            IConnection connection = NewConnection();
            var extendedLogging = new TestLogging();
            var databaseHelpers = new DatabaseHelpers(ConnectionData);
            var currentUser = new TestCurrentUser { UserId = UserManager.GetDefaultUser().UserId };
            var artistDatabaseHelpers = new ArtistDatabaseHelpers(databaseHelpers);
            var updateDatabase = new UpdateDatabaseRepository(connection, Log, databaseHelpers,
                new GenreRepository(connection, Log, extendedLogging), new LabelRepository(connection, Log, databaseHelpers, extendedLogging), extendedLogging);
            var pictureCacheHelper = new PictureCacheHelper(Settings, null, Log);
            var artistUpdater = new ArtistUpdaterRepository(connection, Log, pictureCacheHelper, artistDatabaseHelpers, UserManager, Settings, currentUser, databaseHelpers, extendedLogging);
            var albumSummary = new AlbumSummaryUpdaterRepository(connection, databaseHelpers, currentUser, Settings, Log, extendedLogging);
            var pictureManager = new PictureManager(Settings, null, Log);
            var add = new AddToDatabaseRepository(connection, Log, extendedLogging, databaseHelpers, artistDatabaseHelpers, updateDatabase,
                artistUpdater, albumSummary, Factory, TagSettings, Settings, UserManager, pictureManager);
            UpdateDetail = new UpdateDetailRepository(connection, Log, updateDatabase, albumSummary, TagSettings, Settings, databaseHelpers,
                artistUpdater, UserManager, pictureManager, pictureCacheHelper, Factory, artistDatabaseHelpers, currentUser, updateDatabase, extendedLogging);
            var update = new UpdateLibraryRepository(connection, Log, UpdateDetail, updateDatabase, databaseHelpers, artistDatabaseHelpers,
                Settings, albumSummary, extendedLogging);
            return (add, update);
        }

        /// <summary>
        /// Lists the audio files and pictures under the music folder the way the web API's
        /// AddToDatabaseService does before it adds them.
        /// </summary>
        public (List<string> Files, List<string> Pictures) ScanFolder()
        {
            var scan = new RecursiveScan();
            // Two separate recursive walks, one with the audio filter and one with the picture
            // filter. A file that matches neither filter appears in neither list.
            return (scan.RecursiveScanPath(MusicFolder, Helium.Abstractions.Constants.FileFilterConstants.AllAudioFilesFilterList),
                    scan.RecursiveScanPath(MusicFolder, Helium.Abstractions.Constants.FileFilterConstants.AllPictureFilesFilterList));
        }

        /// <summary>
        /// An MP3 of a few silent MPEG frames, tagged through the tag library the way the program
        /// writes tags (ID3v2 cache file, then into the file).
        /// </summary>
        public string Mp3(string relativePath, Tag tag)
        {
            // relativePath may contain subfolders, and they are created here. File.Create
            // overwrites a file that already exists at the path.
            var path = Path.Combine(MusicFolder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Only the first four bytes are set and the rest stay zero. Writing it 40 times gives
            // 40 × 417 = 16,680 bytes before any tag is added.
            var frame = new byte[417];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            frame[3] = 0x04;
            using (var stream = File.Create(path))
            {
                for (var i = 0; i < 40; i++)
                    stream.Write(frame, 0, frame.Length);
            }

            WriteTag(path, tag);
            return path;
        }

        public void WriteTag(string path, Tag tag)
        {
            // The active tag type is copied into ID3v2 so that the setters below work on that tag.
            // The track is created with a total of 0.
            var audioFile = (IMAudioFile)Factory.Load(path);
            audioFile.CopyActiveTagTypeToId3V2();
            audioFile.SetTitle(tag.Title);
            audioFile.SetArtist(tag.Artist);
            audioFile.SetAlbum(tag.Album);
            audioFile.SetAlbumArtist(tag.AlbumArtist);
            audioFile.SetGenre(tag.Genre);
            audioFile.SetMultipleArtists(tag.MultipleArtists);
            audioFile.SetTrack(ImTrackNumber.Create(tag.Track, 0));
            // The cache file has a fixed name in Folder and is overwritten on every call. A
            // second, fresh load of the file writes the cache into the path, rather than the
            // instance that was edited.
            var cache = Path.Combine(Folder, "cache.id32");
            audioFile.SaveId3V2CacheAsFile(cache, true);
            var fresh = (IMAudioFile)Factory.Load(path);
            fresh.WriteTagsToFile(path, cache, string.Empty, string.Empty, false);
        }

        public void Dispose()
        {
            // Connections are closed and the pool is cleared before the folder is deleted, because
            // the database file lives inside it.
            foreach (var connection in _connections)
                connection.Dispose();
            Connection.ClearConnectionPool();
            Directory.Delete(Folder, true);
        }
    }
}
