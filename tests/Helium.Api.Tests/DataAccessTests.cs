/*
 * Each test builds a fresh Library, which owns its own LibraryDatabase and is disposed when the
 * test ends through using var, so no rows carry over between tests. Rows go in through Library.Sql
 * with named parameters. Album and Track also insert a zero rating row for the library user, so
 * reads that join ratings for that user find a row. The data-access classes are then created over
 * the same connection, sometimes passing null for constructor arguments. Assertions check returned
 * ids, names and counts, or read a column back with ExecuteScalarAsInt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Streamer.Models.Api;

namespace Helium.Api.Tests
{
    /// <summary>
    /// The signed-in user the data-access classes read their id from.
    /// </summary>
    internal sealed class TestHeliumUser : IHeliumUser
    {
        /// <summary>
        /// Update keeps only the user id. The name and rating flag passed to it are not stored, so
        /// Username and DisplayName always stay "Default".
        /// </summary>
        public bool ApplyRatingToAllUsers { get; set; }
        public int Id { get; set; }
        public string Username => "Default";
        public string DisplayName => "Default";
        public IEnumerable<string> Claims => Array.Empty<string>();
        public IEnumerable<UserServiceEntity> Services => Array.Empty<UserServiceEntity>();
        public void Update(int userId, string name, bool applyRatingToAllUsers) => Id = userId;
    }

    /// <summary>
    /// The data-access classes the services call through the current interfaces, on a SQLite
    /// library database made by the data layer's create code, rows inserted with parameters.
    /// </summary>
    public class DataAccessTests
    {
        /// <summary>
        /// The library with its default user, the data-access bases and the helpers the classes take.
        /// </summary>
        private sealed class Library : IDisposable
        {
            public LibraryDatabase Db { get; } = new LibraryDatabase();
            public DataAccessBase Base { get; }
            public RepositoryBaseNew Repository { get; }
            public DatabaseHelpers Helpers { get; }
            public TestHeliumUser User { get; }

            public Library()
            {
                // Base and Helpers share the database's connection data. Repository gets the same
                // connection data and null for its second argument.
                Base = new DataAccessBase(Db.ConnectionData, Db.Props);
                Repository = new RepositoryBaseNew(Db.ConnectionData, null);
                Helpers = new DatabaseHelpers(Db.ConnectionData);
                // The library user is the lowest User_ID after the database is created. OtherUser
                // inserts rows with higher ids, so this id stays the minimum.
                User = new TestHeliumUser { Id = Base.ExecuteScalarAsInt("SELECT MIN(User_ID) FROM tblUser") };
            }

            /// <summary>
            /// Turns each (key, value) tuple into a DatabaseParameter, so values are bound rather
            /// than pasted into the SQL text.
            /// </summary>
            public void Sql(string sql, params (string Key, object Value)[] parameters)
            {
                Base.ExecuteNonQuery(sql, parameters.Select(p => new DatabaseParameter(p.Key, p.Value)).ToList());
            }

            public void Album(int id, string name, string artist, DateTime added, int releaseType = 2, string series = null)
            {
                // The sort order is the album name itself, and ReleaseYear and TotalItems are
                // fixed at 2001 and 1. A null series becomes DBNull.Value. The cast to object lets
                // the ?? pick either a string or DBNull.
                Sql("INSERT INTO tblAlbums (Album_ID, AlbumName, AlbumSortorder, AlbumArtist, AddedDate, Releasetype, ReleaseYear, PartOfSeries, TotalItems) VALUES (@id, @name, @name, @artist, @added, @rt, 2001, @series, 1)",
                    ("@id", id), ("@name", name), ("@artist", artist), ("@added", added), ("@rt", releaseType), ("@series", (object)series ?? DBNull.Value));
                Sql("INSERT INTO tblAlbumRating (Album_ID, User_ID, Rating, isfavourite) VALUES (@id, @user, 0, 0)", ("@id", id), ("@user", User.Id));
            }

            /// <summary>
            /// Tracks default to path /music/a and year 2001. Temperature and key are optional, and
            /// a null for either is stored as a database NULL.
            /// </summary>
            public void Track(int id, int albumId, string title, string artist, string path = "/music/a", double? temperature = null, int year = 2001, string key = null)
            {
                // INSERT ... SELECT copies the album name from tblAlbums into the track's album
                // column. If no album has that id, the SELECT returns no row and no track is
                // inserted. The track id also serves as current_track, and the file name is the id
                // plus ".mp3", for example 10.mp3.
                Sql("INSERT INTO tblDetail (Detail_ID, Album_ID, path, filename, title, artist, album, current_track, relyear, temperature, tkey) " +
                    "SELECT @id, @album, @path, @file, @title, @artist, AlbumName, @id, @year, @temp, @key FROM tblAlbums WHERE Album_ID = @album",
                    ("@id", id), ("@album", albumId), ("@path", path), ("@file", id + ".mp3"), ("@title", title), ("@artist", artist),
                    ("@year", year), ("@temp", (object)temperature ?? DBNull.Value), ("@key", (object)key ?? DBNull.Value));
                // This rating row is inserted whether or not the tblDetail insert above added a
                // row.
                Sql("INSERT INTO tblRating (Detail_ID, User_ID, Rating, isfavourite) VALUES (@id, @user, 0, 0)", ("@id", id), ("@user", User.Id));
            }

            public int OtherUser()
            {
                // The added user is not the default user (DefaultUser 0), so GetDefaultUserId
                // keeps returning the library user.
                Sql("INSERT INTO tblUser (VisualName, UserName, DefaultUser) VALUES ('Other', 'other', 0)");
                // Reads the highest id back, which is the row just inserted as long as ids
                // increase.
                return Base.ExecuteScalarAsInt("SELECT MAX(User_ID) FROM tblUser");
            }

            public void Played(int trackId, DateTime when, int? userId = null)
            {
                // A null userId records the play for the library user.
                Sql("INSERT INTO tblHistory (Detail_ID, PlayedDate, User_ID) VALUES (@id, @when, @user)", ("@id", trackId), ("@when", when), ("@user", userId ?? User.Id));
            }

            /// <summary>
            /// Each call builds a new data-access object. Albums() also builds its own
            /// TrackDataAccess through Tracks().
            /// </summary>
            public TrackDataAccess Tracks() => new TrackDataAccess(Base, User, null, Helpers, null, null, null);
            public AlbumDataAccess Albums() => new AlbumDataAccess(Repository, Tracks(), null, User, Helpers);
            public ArtistDataAccess Artists() => new ArtistDataAccess(Repository, User, Helpers);

            public void Dispose() => Db.Dispose();
        }

        [Fact]
        public void TrackIsReadWithTheUsersRatingAndTagsAreWrittenFieldByField()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Track(10, 1, "Old Title", "Artist");
            var tracks = library.Tracks();

            // Only the fields set in the request are written. Artist is not set and keeps its
            // stored value, as the assertion on Artist below shows.
            tracks.UpdateTags(10, new UpdateTrackTagsRequest { Title = "New Title", Bpm = 120, Rating = 3, InitialKey = "8A" });

            var track = tracks.Get(10);
            Assert.Equal("New Title", track.Title);
            Assert.Equal("Artist", track.Artist);
            Assert.Equal(120, track.Bpm);
            // Only checks that the rating is above zero, not that it is stored as the value 3 that
            // was sent.
            Assert.True(track.Rating > 0);
            Assert.Equal(new[] { 10 }, tracks.GetIdListByInitialKey("8A"));
            // Updating tags marks the track row dirty with isdirty = 1.
            Assert.Equal(1, library.Base.ExecuteScalarAsInt("SELECT isdirty FROM tblDetail WHERE Detail_ID = 10"));
        }

        /// <summary>
        /// Track 11 is played on 1 March and again on 2 April, track 10 at 23:59:59 on 31 March,
        /// and track 12 in 2024. Track 12 is also played in May 2023, but by the other user.
        /// </summary>
        [Fact]
        public void PlayedInAYearOrMonthGivesEachTrackOnceInTheOrderFirstPlayed()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Track(10, 1, "a", "Artist");
            library.Track(11, 1, "b", "Artist");
            library.Track(12, 1, "c", "Artist");
            library.Played(11, new DateTime(2023, 3, 1, 8, 0, 0));
            library.Played(10, new DateTime(2023, 3, 31, 23, 59, 59));
            library.Played(11, new DateTime(2023, 4, 2));
            library.Played(12, new DateTime(2024, 1, 1));
            library.Played(12, new DateTime(2023, 5, 1), userId: library.OtherUser());
            var tracks = library.Tracks();

            // For 2023, track 11 comes once and ahead of 10 because its first play is earlier.
            // Track 12's 2023 play belongs to the other user and is not counted.
            Assert.Equal(new[] { 11, 10 }, tracks.GetByPlayedYear(2023));
            // March includes the play one second before midnight on the 31st.
            Assert.Equal(new[] { 11, 10 }, tracks.GetByPlayedYearMonth(2023, 3));
            Assert.Equal(new[] { 12 }, tracks.GetByPlayedYear(2024));
        }

        /// <summary>
        /// A whole temperature n matches stored values from n up to but not including n+1. So 6
        /// takes 6.0 and 6.9, 7 takes 7.0, and 3 matches nothing. Track 13 has a NULL temperature
        /// and matches no value.
        /// </summary>
        [Theory]
        [InlineData(6, new[] { 10, 11 })]
        [InlineData(7, new[] { 12 })]
        [InlineData(3, new int[0])]
        public void WholeTemperatureTakesTheStoredValuesUpToTheNextWhole(int temperature, int[] expected)
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Track(10, 1, "a", "Artist", temperature: 6.0);
            library.Track(11, 1, "b", "Artist", temperature: 6.9);
            library.Track(12, 1, "c", "Artist", temperature: 7.0);
            library.Track(13, 1, "d", "Artist");

            // The result is sorted here because its order is not what this test checks.
            Assert.Equal(expected, library.Tracks().GetIdListByTemperature(temperature).OrderBy(i => i));
        }

        [Fact]
        public void LyricsAreAddedOnceThenReplaced()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Track(10, 1, "a", "Artist");
            var tracks = library.Tracks();

            // The second call changes the existing lyrics row instead of adding another one.
            tracks.UpdateLyrics(10, "first");
            tracks.UpdateLyrics(10, "second");

            Assert.Equal("second", tracks.GetLyrics(10));
            Assert.Equal(1, library.Base.ExecuteScalarAsInt("SELECT COUNT(*) FROM tblLyrics WHERE Detail_ID = 10"));
            // Saving lyrics sets the haslyrics flag on the track row.
            Assert.Equal(1, library.Base.ExecuteScalarAsInt("SELECT haslyrics FROM tblDetail WHERE Detail_ID = 10"));
        }

        [Fact]
        public async Task AlbumsAreFilteredByAddedAndPlayedPeriodsAndReadByIdList()
        {
            using var library = new Library();
            // Album 1 is added one hour before 2023 starts, so it falls in 2022 for the added-date
            // filters.
            library.Album(1, "First", "Artist", new DateTime(2022, 12, 31, 23, 0, 0));
            library.Album(2, "Second", "Artist", new DateTime(2023, 1, 1));
            library.Album(3, "Third", "Other", new DateTime(2023, 2, 15), releaseType: 14, series: "Series");
            library.Track(10, 1, "a", "Artist");
            library.Track(11, 3, "b", "Other");
            library.Played(10, new DateTime(2023, 2, 1));
            library.Played(11, new DateTime(2023, 2, 2));
            var albums = library.Albums();

            // The albums added in 2023 come back newest first: album 3 from February, then album 2
            // from 1 January.
            Assert.Equal(new[] { 3, 2 }, await albums.GetAlbumsByAddedYear(2023));
            Assert.Equal(new[] { 3 }, await albums.GetAlbumsByAddedYearMonth(2023, 2));
            // Played-date filters go through the tracks' play history. Album 1 was added in 2022
            // but its track was played in February 2023.
            Assert.Equal(new[] { 1, 3 }, await albums.GetAlbumsByPlayedYearMonth(2023, 2));
            // Months that have added albums come back as month-number strings for the given year.
            Assert.Equal(new[] { "1", "2" }, await albums.AddedYearsMonths(2023));
            Assert.Equal(new[] { 3 }, await albums.GetBySeries("Series"));
            Assert.Equal(new[] { 3 }, await albums.GetByReleaseType(14));
            // The artist letter is taken from AlbumArtist, so "O" finds the album whose artist is
            // "Other".
            Assert.Equal(new[] { 3 }, await albums.GetAlbumsByArtistLetter("O"));
            var read = (await albums.GetSimpleByIdListAsync(new[] { 3 })).Single();
            Assert.Equal("Third", read.Title);
            // The stored release type 14 reads back as ReleaseType.EP.
            Assert.Equal(Helium.Api.Models.Types.ReleaseType.EP, read.ReleaseType);
        }

        [Fact]
        public async Task AlbumLettersPutDigitsAndSymbolsInTheirOwnBucketsLast()
        {
            using var library = new Library();
            library.Album(1, "10 Songs", "Artist", new DateTime(2020, 1, 1));
            library.Album(2, "!Bang", "Artist", new DateTime(2020, 1, 1));
            library.Album(3, "Abba Gold", "Artist", new DateTime(2020, 1, 1));
            library.Album(4, "Zoo", "Artist", new DateTime(2020, 1, 1));
            // Each album gets one track, with ids 10, 20, 30 and 40.
            foreach (var album in new[] { 1, 2, 3, 4 })
                library.Track(album * 10, album, "t", "Artist");
            var albums = library.Albums();

            // Letter buckets come alphabetically first, then "0-9" for names starting with a
            // digit, then "@" for names starting with any other symbol.
            Assert.Equal(new[] { "A", "Z", "0-9", "@" }, await albums.GetLetters());
            Assert.Equal(new[] { 1 }, await albums.GetIdListByLetter("0-9"));
            Assert.Equal(new[] { 2 }, await albums.GetIdListByLetter("@"));
            // The letter lookup also matches when given a lower-case letter.
            Assert.Equal(new[] { 3 }, await albums.GetIdListByLetter("a"));
        }

        [Fact]
        public async Task ArtistDetailsAreUpdatedAndAnUnknownArtistHasNone()
        {
            using var library = new Library();
            library.Sql("INSERT INTO tblArtists (Artist_ID, ArtistName, IsArtist, TotalItems) VALUES (1, 'Band', 1, 2), (2, 'Other', 1, 1)");
            var artists = library.Artists();

            // IsArtist false is stored as 0, and the details read it back as an int.
            artists.UpdateArtistDetails(1, new ArtistUpdateRequest { Country = "Iceland", IsArtist = false, Formed = 1990, Biography = "Bio" });
            artists.SetCountry(2, "Iceland");

            var details = await artists.GetDetailsAsync(1);
            Assert.Equal("Iceland", details.Country);
            Assert.Equal(0, details.IsArtist);
            Assert.Equal(1990, details.Formed);
            Assert.Equal("Bio", artists.GetBiography(1));
            Assert.True(artists.GetHasBiography(1));
            // The country is listed once even though two artists have it.
            Assert.Equal(new[] { "Iceland" }, artists.GetAllCountryNames());
            Assert.Equal(new[] { 1, 2 }, artists.GetByCountry("Iceland").OrderBy(i => i));
            // An unknown artist id gives null rather than an empty details object.
            Assert.Null(await artists.GetDetailsAsync(99));
            // An empty id list gives an empty result.
            Assert.Empty(await artists.GetSimpleByIdList(Array.Empty<int>()));
        }

        [Fact]
        public async Task AnArtistRatedOnlyByAnotherUserIsStillListedForThisUser()
        {
            using var library = new Library();
            library.Sql("INSERT INTO tblArtists (Artist_ID, ArtistName, IsArtist, TotalItems) VALUES (1, 'Band', 1, 1)");
            // The only rating row for this artist belongs to the other user. The library user has
            // none, yet the artist is still listed.
            library.Sql("INSERT INTO tblArtistRating (Artist_ID, User_ID, Rating, isfavourite) VALUES (1, @user, 80, 1)", ("@user", library.OtherUser()));
            var artists = library.Artists();

            Assert.Equal(new[] { "Band" }, (await artists.GetAll()).Select(a => a.Name));
            Assert.Equal("Band", (await artists.GetDetailsAsync(1)).ArtistName);
        }

        [Fact]
        public void RootVolumesAreTheTopLevelRowsAndHoldTheirVolumes()
        {
            using var library = new Library();
            // Rows with no parent_id are the root volumes, and the second row is a child of
            // collection 1.
            library.Sql("INSERT INTO tblVolumes (collection_id, name) VALUES (1, 'Collection')");
            library.Sql("INSERT INTO tblVolumes (collection_id, name, parent_id) VALUES (2, 'Disk 1', 1)");
            var volumes = new VolumeDataAccess(library.Base);

            Assert.Equal(new[] { "Collection" }, volumes.GetRootVolumes().Select(v => v.Name));
            Assert.Equal(new[] { "Disk 1" }, volumes.GetVolumesInVolume(1).Select(v => v.Name));
        }

        [Fact]
        public async Task DiscogsRelationsAddUnknownArtistsOnceAndUpdatesReplaceOneKind()
        {
            using var library = new Library();
            library.Sql("INSERT INTO tblArtists (Artist_ID, ArtistName, IsArtist, TotalItems) VALUES (1, 'Band', 1, 2), (2, 'Singer', 1, 1)");
            var artists = library.Artists();

            // The second argument is a newline-separated list of names. Drummer has no artist row
            // yet, so one is added for it.
            artists.AddDiscogsRelations(1, "Singer\nDrummer", null, "The Band", null);
            // Singer is passed again but appears only once in the final list.
            artists.AddDiscogsRelations(1, "Singer", null, null, null);
            artists.UpdateArtistRelations(1, new ArtistRelationsUpdateRequest { Aka = "Band Alias" });

            var relations = (await artists.GetArtistRelations(1)).Select(a => $"{a.RelationType}:{a.Name}").ToList();
            // The expected list has no entry for the fourth argument's name "The Band" after the
            // Aka update. The relation types are 6 for the listed names and 99 for Aka.
            Assert.Equal(new[] { "6:Drummer", "6:Singer", "99:Band Alias" }, relations);
            // The artist row created for Drummer can now be found by its name.
            Assert.NotNull(artists.GetArtistIdByName("Drummer"));
            Assert.Null(artists.GetArtistIdByName("Nobody"));
        }

        [Fact]
        public void NewLibraryPassesTheConnectionTestAndRootPathsAreAddedUpdatedAndDeleted()
        {
            using var library = new Library();
            var general = new GeneralDataAccess(library.Base);

            Assert.True(general.TestConnection());
            // The default user is the lowest-id user that Library picked.
            Assert.Equal(library.User.Id, general.GetDefaultUserId());
            // AddRootPath returns the new row's id, which UpdateRootPath then uses to change both
            // Path and AutoSync.
            var id = general.AddRootPath(new Helium.Api.Models.Entities.RootPath { Path = "/music", AutoSync = true });
            general.UpdateRootPath(new Helium.Api.Models.Entities.RootPath { Id = id, Path = "/music2", AutoSync = false });

            var rootPath = general.GetRootPaths().Single();
            Assert.Equal((id, "/music2", false), (rootPath.Id, rootPath.Path, rootPath.AutoSync));
            general.DeleteRootPath(id);
            Assert.Empty(general.GetRootPaths());
        }

        [Fact]
        public void GeneralListsTemperaturesSeriesKeysAndYearsForATemperature()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1), series: "Series");
            // The three tracks have temperatures 6.5, 6.0 and 2.0. Only the first two have an
            // initial key.
            library.Track(10, 1, "a", "Artist", temperature: 6.5, year: 1999, key: "8A");
            library.Track(11, 1, "b", "Artist", temperature: 6.0, year: 2005, key: "1B");
            library.Track(12, 1, "c", "Artist", temperature: 2.0, year: 2010);
            var general = new GeneralDataAccess(library.Base);

            // Temperatures are reduced to distinct whole values in ascending order, so 6.5 and 6.0
            // both give 6.
            Assert.Equal(new[] { 2, 6 }, general.GetTemperatures());
            // Temperature 6 covers 6.0 and 6.5, so their years 1999 and 2005 are returned. The 2.0
            // track's year 2010 is not.
            Assert.Equal(new[] { 1999, 2005 }, general.GetYearsForTemperature(6));
            Assert.Equal(new[] { "Series" }, general.GetSeries());
            // Keys are sorted as strings, and the track with a NULL key adds nothing.
            Assert.Equal(new[] { "1B", "8A" }, general.GetInitialKeys());
            Assert.Equal(new[] { 2 }, general.GetReleaseTypes());
            // Full file paths join the track's path and file name.
            Assert.Contains(System.IO.Path.Combine("/music/a", "10.mp3"), general.GetAllFiles());
            var info = general.GetDbInfo();
            Assert.Equal(3, info.TracksCount);
            Assert.Equal(1, info.AlbumsCount);
        }

        [Fact]
        public void PlaysOfTheLast30DaysAreTheUsersWithinTheRange()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Track(10, 1, "a", "Artist");
            library.Played(10, new DateTime(2023, 3, 1));
            library.Played(10, new DateTime(2023, 3, 20));
            library.Played(10, new DateTime(2023, 3, 20), userId: library.OtherUser());
            library.Played(10, new DateTime(2023, 5, 1));

            // The date range is passed in explicitly, 28 February to 30 March. Only the library
            // user's plays on 1 and 20 March fall inside it. The other user's play and the May
            // play are left out.
            var dates = new StatisticsDataAccess(library.Repository, library.User).GetPlayedLast30Days(new DateTime(2023, 2, 28), new DateTime(2023, 3, 30));

            Assert.Equal(new[] { new DateTime(2023, 3, 1), new DateTime(2023, 3, 20) }, dates.OrderBy(d => d));
        }

        [Fact]
        public void AlbumCollectionsAreListedAndLinkedToAlbums()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            var collections = new AlbumCollectionDataAccess(library.Repository);

            // Add returns nothing, so the new collection's id is read back through GetAll.
            collections.Add("Favourites");
            var collection = collections.GetAll().Single();
            collections.AddByAlbum(1, collection.Id);

            Assert.Equal("Favourites", collection.Name);
            Assert.Equal(new[] { collection.Id }, collections.GetByAlbum(1));
        }

        [Fact]
        public void LabelsWithTracksAreListedAndOneLabelHasItsTotals()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Track(10, 1, "a", "Artist");
            library.Track(11, 1, "b", "Guest");
            // Warp gets both tracks, Empty gets none, and Sub is made a child label of Warp.
            library.Sql("INSERT INTO tblLabels (Label_ID, LabelName) VALUES (1, 'Warp'), (2, 'Empty'), (3, 'Sub')");
            library.Sql("UPDATE tblLabels SET ParentLabel = 1 WHERE Label_ID = 3");
            library.Sql("INSERT INTO tblLabels_x_Detail (Label_ID, Detail_ID) VALUES (1, 10), (1, 11)");
            library.Sql("UPDATE tblRating SET Rating = 60, isfavourite = 1 WHERE Detail_ID = 10");
            var labels = new LabelDataAccess(library.Base, library.User);

            // Only Warp is listed, because neither Empty nor Sub has any tracks linked to it.
            Assert.Equal(new[] { "Warp" }, labels.GetAll().Select(l => l.Name));
            Assert.Equal(new[] { "W" }, labels.GetLetters());
            var label = labels.GetById(1);
            Assert.Equal(2, label.TotalTracks);
            Assert.Equal(1, label.TotalAlbums);
            // The two tracks have different artists, Artist and Guest, which gives an artist count
            // of 2.
            Assert.Equal(2, label.ArtistCount);
            // Track 10 is rated 60 and track 11 keeps its 0, yet the average is 60, so a zero
            // rating is left out of the average.
            Assert.Equal(60, label.AverageRating);
            Assert.Equal(1, label.FavouriteCount);
            Assert.Equal(new[] { "Sub" }, labels.GetSubLabels(1).Select(l => l.Name));
            Assert.Equal(1, labels.GetLabelIdByName("Warp"));
            // An unknown label name gives -1 rather than null.
            Assert.Equal(-1, labels.GetLabelIdByName("None"));
        }

        [Fact]
        public void AddedUserLogsInAndIsUpdatedWithANewPasswordAndPermissions()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Track(10, 1, "a", "Artist");
            var users = new UserDataAccess(library.Base, new PasswordProvider());

            var id = users.Add(new NewUserRequest { DisplayName = "Guest", Username = "guest", Password = "one" });
            Assert.Equal(id, users.Validate("guest", "one").Id);
            // Adding a user inserts a rating row for each existing track, and here there is one
            // track.
            Assert.Equal(1, library.Base.ExecuteScalarAsInt("SELECT COUNT(*) FROM tblRating WHERE User_ID = " + id));

            users.Update(new Helium.Api.Models.Dto.UserDto { Id = id, DisplayName = "Guest 2", Username = "guest", Password = "two" });
            users.AddUserPermissions(id, "{\"a\":1}");
            users.UpdateUserPermissions(id, "{\"a\":2}");

            // Once the password has been changed, the old one no longer validates and Validate
            // returns null.
            Assert.Null(users.Validate("guest", "one"));
            Assert.Equal("Guest 2", users.Validate("guest", "two").DisplayName);
            Assert.Equal("{\"a\":2}", users.GetUserPermissions(id));
        }

        [Fact]
        public void PlaylistIsCreatedFilledMovedAndDeleted()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Sql("INSERT INTO tblArtists (Artist_ID, ArtistName) VALUES (1, 'Artist')");
            library.Track(10, 1, "a", "Artist");
            library.Track(11, 1, "b", "Artist");
            library.Sql("INSERT INTO tblArtist_x_Detail (Artist_ID, Detail_ID, artist, OrderNumber) VALUES (1, 10, 'Artist', 1), (1, 11, 'Artist', 1)");
            var playlists = new PlaylistDataAccess(library.Base, library.User);

            var folderId = playlists.AddFolder("Folder", null);
            var playlistId = playlists.AddPlaylist("List", null, string.Empty, false);
            // The tracks are added in two calls, 11 first, and the playlist keeps that order.
            playlists.AddTracksByIds(new[] { 11 }, playlistId);
            playlists.AddTracksByIds(new[] { 10 }, playlistId);
            playlists.Move(playlistId, folderId);

            Assert.Equal(new[] { 11, 10 }, library.Tracks().GetByPlaylist(playlistId).Select(t => t.Id));
            Assert.Equal(new[] { "List" }, playlists.GetByFolder(folderId).Select(p => p.Name));
            // Deleting the playlist also removes its track entries, as the empty GetByPlaylist
            // below shows.
            playlists.Delete(playlistId);
            Assert.Null(playlists.Get(playlistId));
            Assert.Empty(library.Tracks().GetByPlaylist(playlistId));
        }

        [Fact]
        public void SmartPlaylistIsAddedAndListedForItsUserOnly()
        {
            using var library = new Library();
            var smartPlaylists = new SmartPlaylistDataAccess(library.Repository, library.User);
            // A second data-access object for the other user adds a playlist that the library
            // user's lists must not show.
            var other = new SmartPlaylistDataAccess(library.Repository, new TestHeliumUser { Id = library.OtherUser() });

            var id = smartPlaylists.Add("Rock", "{}");
            other.Add("Jazz", "{}");

            Assert.Equal("Rock", smartPlaylists.Get(id).Name);
            Assert.Equal(new[] { "Rock" }, smartPlaylists.GetAll().Select(p => p.Name));
            Assert.Equal(new[] { "Rock" }, smartPlaylists.GetByFolder().Select(p => p.Name));
        }

        [Fact]
        public async Task AiSmartPlaylistWithAMinimumRatingKeepsTheHigherRatedTracks()
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            // Ratings of 102, 204 and 255 are set on the three tracks after they are inserted.
            foreach (var (id, rating) in new[] { (10, 102), (11, 204), (12, 255) })
            {
                library.Track(id, 1, "Track " + id, "Artist");
                library.Sql("UPDATE tblRating SET Rating = @rating WHERE Detail_ID = @id", ("@rating", rating), ("@id", id));
            }
            // Build turns the criteria into a smart-playlist definition. With a minimum rating of
            // 4, track 10 at 102 falls out, while 204 and 255 meet the minimum.
            var definition = Helium.Api.Common.Ai.Tools.AiSmartPlaylistBuilder.Build(new Helium.Api.Common.Ai.Tools.AiSmartPlaylistCriteria { MinRating = 4 });

            var smartPlaylists = new Helium.Dal.Core.Repositories.SmartPlaylistsRepository(
                new Helium.Dal.Core.Connection(library.Db.ConnectionData, library.Db.Props), library.Helpers, null);
            // The repository runs the definition through a QueryEngine over the same database and
            // returns track ids.
            var tracks = await smartPlaylists.GetTracksForSmartPlaylist(definition, new QueryEngine(library.Helpers, library.Db.ConnectionData, null));

            Assert.Equal(new[] { 11, 12 }, tracks.OrderBy(i => i));
        }

        /// <summary>
        /// The same tree is tested with forward-slash paths and with backslash paths that end in a
        /// separator.
        /// </summary>
        [Theory]
        [InlineData("/home/Music/Rock/A", "/home/Music/Rock/B", "/home/Music/Jazz")]
        [InlineData("C:\\Music\\Rock\\A\\", "C:\\Music\\Rock\\B\\", "C:\\Music\\Jazz\\")]
        public void FoldersBrowseTheTrackPathsSegmentBySegment(string pathA, string pathB, string pathC)
        {
            using var library = new Library();
            library.Album(1, "Album", "Artist", new DateTime(2020, 1, 1));
            library.Track(10, 1, "a", "Artist", path: pathA);
            library.Track(11, 1, "b", "Artist", path: pathB);
            library.Track(12, 1, "c", "Artist", path: pathC);
            var folders = new FolderDataAccess(library.Base);

            var root = folders.GetRootFolders().Single();
            // The root holds exactly one child folder, named Music.
            var music = folders.GetFoldersByPath(root.Path).Single();
            var genres = folders.GetFoldersByPath(music.Path);
            var albums = folders.GetFoldersByPath(genres.Single(f => f.Name == "Rock").Path);

            Assert.Equal("Music", music.Name);
            Assert.Equal(new[] { "Jazz", "Rock" }, genres.Select(f => f.Name).OrderBy(n => n));
            // Folder paths at the deepest level equal the stored track paths exactly, including a
            // trailing backslash.
            Assert.Equal(new[] { pathA, pathB }, albums.Select(f => f.Path));
            // A folder lookup returns only the tracks stored in that path, not those in its
            // sibling folder.
            Assert.Equal(new[] { 10 }, library.Tracks().GetIdListByFolder(albums[0].Path));
        }
    }
}
