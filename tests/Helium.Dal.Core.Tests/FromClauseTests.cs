/*
 * Builds FROM clauses with three generators and runs each one with its WHERE text against a newly
 * created SQLite library. A clause that joins a missing table or column makes the query throw, so
 * a test passes only if the SQL runs. The library is created once for the class through an xUnit
 * class fixture and shared by every test.
 */
using Helium.Core.Utils;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// The FROM-clause builders the views and smart playlists rest on: the clause built for a
    /// filter must join tables and columns that exist in a newly created library database.
    /// </summary>
    public class FromClauseTests : IClassFixture<FromClauseTests.NewLibrary>
    {
        /// <summary>
        /// xUnit creates one NewLibrary before the first test of the class and disposes it after
        /// the last, so all tests query the same database.
        /// </summary>
        public sealed class NewLibrary : System.IDisposable
        {
            public TestDatabase Database { get; } = TestDatabase.Sqlite();
            public NewLibrary() => Database.Create();
            public void Dispose() => Database.Dispose();
        }

        private readonly TestDatabase _db;

        public FromClauseTests(NewLibrary library)
        {
            _db = library.Database;
        }

        [Theory]
        [InlineData("tblgenres.genrename = 'Rock'")]
        [InlineData("tbllabels.labelname = 'Warp'")]
        [InlineData("tblartists.artistname = 'Björk' AND tblrating.rating > 5")]
        [InlineData("tblvolumes.name = 'Disk 1'")]
        [InlineData("tblalbums.albumname = 'Homogenic' AND tblalbumrating.rating > 5")]
        public void FromGenerator_ClauseRunsOnANewLibrary(string where)
        {
            var generator = new Helium.Core.Utils.FromGenerator(null);
            AssertRuns(generator.GenerateFromExpression("SELECT tbldetail.detail_id", where), where);
        }

        [Theory]
        [InlineData("tblgenres.genrename = 'Rock'")]
        [InlineData("tblvolumes.name = 'Disk 1'")]
        [InlineData("tblartists.artistname = 'Björk' AND tblalbums.albumname = 'Homogenic'")]
        public void FromBuilder_ClauseRunsOnANewLibrary(string where)
        {
            // Init is called before the first GenerateFromExpression, and this builder takes the
            // column without the "SELECT" keyword.
            IFromGenerator builder = new Helium.FromBuilder.FromBuilder();
            builder.Init();
            AssertRuns(builder.GenerateFromExpression("tbldetail.detail_id", where), where);
        }

        [Fact]
        public void FromBuilder_PlayedDateInOtherCase_LeftJoinsHistory()
        {
            IFromGenerator builder = new Helium.FromBuilder.FromBuilder();
            builder.Init();
            // The table name is in mixed case, yet the history join is still found, and it is a
            // LEFT JOIN so tracks with no history row survive for "IS NULL".
            Assert.Contains("LEFT JOIN tblhistory", builder.GenerateFromExpression("tbldetail.detail_id", "TblHistory.PlayedDate IS NULL"));
        }

        [Fact]
        public void FromGeneratorPart042_AlbumsInMixedCaseWhere_JoinsAlbumsThroughDetail()
        {
            // global:: picks the root FromGenerator namespace; without it, the name would bind to
            // the Helium.Core.Utils class brought in by the using.
            var generator = new global::FromGenerator.FromGenerator(null);
            Assert.Contains("tblalbums.album_id=tbldetail.album_id",
                generator.GenerateFrom("SELECT tbldetail.detail_id", "tblAlbums.AlbumName = 'Homogenic' AND tblRating.rating > 5"));
        }

        private void AssertRuns(string from, string where)
        {
            // The new library has no rows, so a clause that runs counts 0; any bad table or column
            // throws from ExecuteScalar.
            Assert.Equal(0, _db.Repository().ExecuteScalar<int>("SELECT COUNT(*) FROM " + from + " WHERE " + where));
        }
    }
}
