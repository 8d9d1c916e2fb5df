/*
 * Carries out the host operations that scripts call: album collections, albums, artists, text
 * helpers, audio analysis, script runs, HTTP fetches, dialogs and direct SQL. Each call reaches
 * the program's caches, businesses and data access through ServiceLocator.Instance at the moment
 * it runs. Scripts run off the UI thread, so every call that shows a window goes through _onUi,
 * which runs it on the UI thread and returns its answer. Favourite changes update the library, the
 * script object and the cache, then publish events so open views refresh. Sync forms block on
 * their async forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.App.Classes.Scripting;
using Helium.App.Dialogs;
using Helium.App.Features.Scripting;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using NeonScripting;
using NeonScripting.Models;

namespace Helium.App.Classes
{
    /// <summary>
    /// The host operations scripts call (INeonRemoteCalls): album collections, albums, artists, utilities and the
    /// script API, carried out through the program's caches and businesses.
    /// </summary>
    public partial class NeonRemoteCalls : INeonRemoteCalls
    {
        /// <summary>
        /// One static client is shared by every fetch, so connections are reused instead of a new
        /// client being created for each request.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private static ServiceLocator Locator => ServiceLocator.Instance;

        #region Album Collections
        public void RemoveAlbumsFromCollection(IEnumerable<NeonScriptAlbum> albums, NeonScriptAlbumCollection collection)
        {
            // Albums are removed one at a time; an empty sequence does nothing.
            foreach (var album in albums)
                RemoveAlbumFromCollection(album, collection);
        }

        public void RemoveAlbumFromCollection(NeonScriptAlbum album, NeonScriptAlbumCollection collection)
            => Locator.AlbumViewBusiness.RemoveAlbumFromCollection(collection.CollectionId, album.AlbumId);

        /// <summary>
        /// This blocks the calling thread directly on the async form, with no Task.Run in between.
        /// </summary>
        public void AddAlbumsToCollection(IEnumerable<NeonScriptAlbum> albums, NeonScriptAlbumCollection collection)
            => AddAlbumsToCollectionAsync(albums, collection).GetAwaiter().GetResult();

        public void AddAlbumToCollection(NeonScriptAlbum album, NeonScriptAlbumCollection collection)
            => AddAlbumToCollectionAsync(album, collection).GetAwaiter().GetResult();

        public async Task AddAlbumsToCollectionAsync(IEnumerable<NeonScriptAlbum> albums, NeonScriptAlbumCollection collection)
        {
            // Each album is awaited before the next one starts, so additions happen in order and
            // the first failure stops the rest.
            foreach (var album in albums)
                await AddAlbumToCollectionAsync(album, collection);
        }

        public Task AddAlbumToCollectionAsync(NeonScriptAlbum album, NeonScriptAlbumCollection collection)
            => Locator.AlbumViewBusiness.AddAlbumToCollectionAsync(collection.CollectionId, album.AlbumId);

        public IEnumerable<NeonScriptAlbumCollection> AlbumCollections => GetAlbumCollections();

        /// <summary>
        /// Each cache entry's key becomes the collection id and its value becomes the collection
        /// name.
        /// </summary>
        public List<NeonScriptAlbumCollection> GetAlbumCollections()
            => Locator.AlbumCollectionCache.AlbumsCollections
                .Select(c => new NeonScriptAlbumCollection { CollectionId = c.Key, CollectionName = c.Value })
                .ToList();
        #endregion Album Collections

        #region Albums
        public IEnumerable<NeonScriptTrack> TracksInAlbum(NeonScriptAlbum album)
            => Locator.AlbumViewBusiness.GetTracksForAlbum(album.AlbumId).Select(t => t.ToScriptTrack()).ToList();

        /// <summary>
        /// Exists is checked first, so an unknown id returns null instead of reaching GetById.
        /// </summary>
        public NeonScriptAlbum? AlbumById(int albumId)
            => Locator.AlbumCache.Exists(albumId) ? Locator.AlbumCache.GetById(albumId).ToScriptAlbum() : null;

        public void SetAlbumAsFavourite(NeonScriptAlbum album, bool isFavourite)
        {
            // The order matters here: the library is updated first, then the script's own object,
            // and only then is the event published, so listeners read the new value.
            Locator.AlbumViewBusiness.SetAlbumFavourite(album.AlbumId, isFavourite);
            album.IsFavourite = isFavourite;
            Locator.EventAggregator.Publish(new AlbumFavouriteChangedEvent { AlbumId = album.AlbumId, IsFavourite = isFavourite });
        }
        #endregion Albums

        #region Artists
        public NeonScriptArtist? ArtistByName(string artist)
            => Locator.ArtistViewBusiness.GetArtistByNameFromCache(artist)?.ToScriptArtist();

        public NeonScriptArtist? ArtistById(int artistId)
            => Locator.ArtistCache.Exists(artistId) ? Locator.ArtistCache.GetById(artistId).ToScriptArtist() : null;

        /// <summary>
        /// The artist field must equal the name as a whole string, ignoring case. For example
        /// "abba" matches "ABBA", but "ABBA &amp; Friends" does not match.
        /// </summary>
        public IEnumerable<NeonScriptTrack> TracksForArtist(NeonScriptArtist artist)
            => Locator.TracksCache
                .GetManyByExpression(p => string.Equals(p.Value.Artist, artist.ArtistName, StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Value.ToScriptTrack())
                .ToList();

        /// <summary>
        /// The synchronous cache scan above runs on a thread-pool thread.
        /// </summary>
        public Task<IEnumerable<NeonScriptTrack>> TracksForArtistAsync(NeonScriptArtist artist)
            => Task.Run(() => TracksForArtist(artist));

        public Task CommitAllChanges(IEnumerable<NeonScriptArtist> artists)
            => Task.Run(() =>
            {
                // Only artists with IsChanged set are written; unchanged ones are skipped.
                foreach (var artist in artists.Where(a => a.IsChanged))
                    CommitAllChanges(artist);
            });

        public void CommitAllChanges(NeonScriptArtist artist)
        {
            var cached = Locator.ArtistViewBusiness.GetArtistByIdFromCache(artist.ArtistId);
            // An artist missing from the cache is skipped and keeps IsChanged set.
            if (cached == null)
                return;
            // The editable fields are copied onto the cached instance. The id and the artist name
            // are not among them.
            cached.ArtistSortOrder = artist.ArtistSortOrder;
            cached.Country = artist.Country;
            cached.CountryId = artist.CountryId;
            cached.ArtistPicturePath = artist.ArtistPicturePath;
            cached.Formed = artist.Formed;
            cached.Disbanded = artist.Disbanded;
            cached.FormedDate = artist.FormedDate;
            cached.DisbandedDate = artist.DisbandedDate;
            cached.ArtistUrl = artist.ArtistUrl;
            cached.BornName = artist.BornName;
            cached.IsArtist = artist.IsArtist;
            cached.Rating = artist.Rating;
            cached.Biography = artist.Biography;
            Locator.ArtistViewBusiness.UpdateArtistInformation(cached);
            // The flag is cleared only after the update returns, so an exception leaves the artist
            // marked as changed.
            artist.IsChanged = false;
        }
        public void SetArtistAsFavourite(NeonScriptArtist artist, bool isFavourite)
        {
            // The favourite flag is stored through the artist data access directly, not through
            // the artist view business.
            Locator.Resolve<Helium.App.Dal.Interfaces.IArtistViewDal>().SetArtistFavourite(artist.ArtistId, isFavourite);
            artist.IsFavourite = isFavourite;
            // The artist views filter the cached artists, so the cached flag follows the library's.
            var cached = Locator.ArtistViewBusiness.GetArtistByIdFromCache(artist.ArtistId);
            if (cached != null)
                cached.IsFavourite = isFavourite;
            // Two events with the same data are published, one after the other.
            Locator.EventAggregator.Publish(new ArtistFavouriteChangedEvent { ArtistId = artist.ArtistId, IsFavourite = isFavourite });
            Locator.EventAggregator.Publish(new ArtistFavouriteChangedSoftEvent { ArtistId = artist.ArtistId, IsFavourite = isFavourite });
        }
        #endregion Artists

        #region Utilities
        public void Log(string message) => Locator.Resolve<IScriptLogViewModel>().AddToLog(message);

        public void Error(string message) => Locator.Resolve<IScriptLogViewModel>().AddToLog(message, true);

        /// <summary>
        /// The cast to byte wraps in the default unchecked context, so 256 becomes 0 and -1 becomes
        /// 255.
        /// </summary>
        public string RatingToString(int rating) => GeneralAppHelpers.RatingToString((byte)rating);

        public string HtmlEncode(string inData) => System.Net.WebUtility.HtmlEncode(inData);

        /// <summary>
        /// The number is cast to CapitalizationType without a range check, so an unknown number is
        /// passed on as an undefined enum value.
        /// </summary>
        public string Capitalize(string value, int mode)
            => Locator.WordReplacerCapitalizer.Process(value, (CapitalizationType)mode);

        /// <summary>
        /// Every match is replaced regardless of case. For example, replacing "FOO" with "x" in
        /// "Foo foo" gives "x x".
        /// </summary>
        public string StringReplaceCaseInsensitive(string data, string replace, string with)
            => data.Replace(replace, with, StringComparison.OrdinalIgnoreCase);
        #endregion Utilities

        #region Audio Metadata
        /// <summary>
        /// A null key from the extractor is returned as an empty string.
        /// </summary>
        public string CalculateMusicKey(string filename)
            => AudioFeatureExtractor.Extract(filename, System.Threading.CancellationToken.None, 0f, false, true).Key ?? string.Empty;

        /// <summary>
        /// Math.Round rounds halves to the nearest even number, so 120.5 becomes 120 and 121.5
        /// becomes 122.
        /// </summary>
        public int CalculateBpm(string filename)
            => (int)Math.Round(AudioFeatureExtractor.Extract(filename, System.Threading.CancellationToken.None, 0f, false, false).Bpm);
        #endregion Audio Metadata

        #region API
        [Obsolete("Use async")]
        public void RunScript(string filename, IEnumerable<NeonScriptTrack> tracks) => _ = RunScriptAsync(filename, tracks);

        public Task RunScriptAsync(string filename, IEnumerable<NeonScriptTrack> tracks)
        {
            // The tracks are set on the shared host before the script runs, so the script sees
            // them as its input.
            var host = (NeonScriptHost)Locator.NeonScriptHost;
            host.SetTracks(tracks);
            return Locator.Resolve<IRunScriptService>().ExecuteScriptFile(filename, host);
        }

        public void RunScriptSync(string filename, IEnumerable<NeonScriptTrack> tracks)
            => RunScriptAsync(filename, tracks).GetAwaiter().GetResult();

        public bool HasPendingJobs() => Locator.PendingJobQueue.Count > 0;

        /// <summary>
        /// The body is read whatever the status code is, so an error response's text is returned as
        /// if it were content.
        /// </summary>
        public async Task<string> FetchAsync(string url, string agent = "", string authorization = "")
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            // Headers are added only when a value is given, and TryAddWithoutValidation skips the
            // header format checks.
            if (!string.IsNullOrEmpty(agent))
                request.Headers.TryAddWithoutValidation("User-Agent", agent);
            if (!string.IsNullOrEmpty(authorization))
                request.Headers.TryAddWithoutValidation("Authorization", authorization);
            using var response = await HttpClient.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }

        public string Fetch(string url, string agent = "", string authorization = "")
            => Task.Run(() => FetchAsync(url, agent, authorization)).GetAwaiter().GetResult();

        public void ShowMessage(string message) => _onUi(() => System.Windows.MessageBox.Show(message));

        /// <summary>
        /// The title is used as both the caption and the text, and only Yes returns true.
        /// </summary>
        public bool ConfirmationDialog(string title)
            => _onUi(() => System.Windows.MessageBox.Show(title, title, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes);

        public IEnumerable<string> SelectFilesFromDialog() => _onUi(ScriptSelectFilesWindow.SelectFilesFromScript);

        public string OpenFile(string title, string filter = "", string defaultExt = "") => _onUi(() =>
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Title = title, Filter = filter, DefaultExt = defaultExt };
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog gives an empty
            // string.
            return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
        });

        public string SelectFile(string filter = "", string defaultExt = "") => OpenFile(string.Empty, filter, defaultExt);

        public string SelectFolder(string title = "") => _onUi(() =>
        {
            var dialog = new Microsoft.Win32.OpenFolderDialog { Title = title };
            return dialog.ShowDialog() == true ? dialog.FolderName : string.Empty;
        });

        public string InputDialog(string title, string defaultText = "") => _onUi(() => ScriptInputDialog.InputDialog(title, defaultText));

        public string SelectItemFromList(IEnumerable<string> contents, int selectedIndex = -1)
            => _onUi(() => ScriptComboWindow.ScriptComboBoxSelector(contents, selectedIndex).Item1);

        /// <summary>
        /// This uses the same selector as SelectItemFromList but returns the index part of its
        /// result instead of the text.
        /// </summary>
        public int SelectIndexFromList(IEnumerable<string> contents, int selectedIndex = -1)
            => _onUi(() => ScriptComboWindow.ScriptComboBoxSelector(contents, selectedIndex).Item2);

        /// <summary>
        /// Scripts run on a worker thread; windows are shown, and read, on the UI thread and the answer handed back.
        /// </summary>
        private static T _onUi<T>(Func<T> job)
        {
            // The job's value is captured through the closure and read after InvokeOnUiThread
            // returns, so the job must have run by then.
            var result = default(T);
            GeneralAppHelpers.InvokeOnUiThread(() => result = job());
            return result;
        }

        /// <summary>
        /// The user picks the Helium 11 library file (its location is read from nowhere else); when the database
        /// business accepts it as an import source, its album reviews are matched by album and artist into this library.
        /// </summary>
        public void ImportAlbumReviewsFromHelium11()
        {
            // A cancelled dialog gives an empty name and ends the import.
            var filename = _onUi(() => FileDialogHelper.SelectFile("Helium 11 library (*.sdf)|*.sdf", ".sdf"));
            if (string.IsNullOrEmpty(filename))
                return;

            var cd = new Helium.Models.ConnectionData { Filename = filename, DatabaseType = DatabaseTypes.SQLServerCompact };
            // A database that fails the check ends the import, and the check's message is shown on
            // the UI thread.
            if (!Locator.Resolve<Helium.Business.Interfaces.IDatabaseBusiness>().IsValidImportDatabase(cd, out var message))
            {
                GeneralAppHelpers.InvokeOnUiThread(() => MessageBoxWindow.ShowMessage(message, "Helium 11"));
                return;
            }

            Locator.Resolve<Helium.Business.ImportDatabaseBusiness>().ImportReviews(cd);
        }

        /// <summary>
        /// Every library track is written to an M3U8 playlist the user names, which iTunes imports into its library.
        /// </summary>
        public void ExportDatabaseToItunes()
        {
            var filename = _onUi(() => FileDialogHelper.SaveFile(string.Empty, "M3U8 playlist (*.m3u8)|*.m3u8", ".m3u8"));
            if (string.IsNullOrEmpty(filename))
                return;

            // This blocks on reading all tracks. The false argument below means the playlist is
            // written with full paths rather than relative ones.
            var tracks = Locator.TrackViewBusiness.GetAllTracks().GetAwaiter().GetResult();
            new M3UExporter(true).ExportPlaylist(filename, false, tracks);
        }

        /// <summary>
        /// The script's own SQL runs as given against the library database.
        /// </summary>
        public void ExecSql(string sql) => Locator.Resolve<Helium.Abstractions.Interfaces.Dal.IRepositoryBase>().ExecuteNonQuery(sql);

        /// <summary>
        /// All rows are copied into memory before the reader and connection are disposed, so the
        /// result stays usable afterwards.
        /// </summary>
        public NeonDataReader GetDataReader(string sql)
        {
            var repository = Locator.Resolve<Helium.Abstractions.Interfaces.Dal.IRepositoryBase>();
            var result = new NeonDataReader();
            using var connection = repository.GetConnection();
            using var reader = repository.ExecuteReader(sql, connection);
            while (reader.Read())
            {
                var row = new NeonDataRow();
                // Values are stored by column position only, and column names are not kept.
                for (var i = 0; i < reader.FieldCount; i++)
                    row.Fields.Add(reader.GetValue(i));
                result.Rows.Add(row);
            }
            return result;
        }
        #endregion API
    }
}
