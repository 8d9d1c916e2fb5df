/*
 * Creates a new database on SQLite, SQL Server Compact, SQL Server or MySQL, builds its full
 * schema and fills in default rows; for PostgreSQL it only creates an empty database. Each Create*
 * method first sets DatabaseType, which also passes the type to the create-database helper. It
 * then stores a new Connection and RepositoryBase in the shared connection and rep fields. The
 * server engines first connect without the target database, or through the postgres database, to
 * run CREATE DATABASE. They dispose that connection and reconnect to the new database.
 * CreateTables then runs the helper's DDL strings in a fixed order, reads back the generated user
 * and group IDs, adds indexes for the engine, and inserts default texts, genre-style categories
 * from embedded XML and tblSmps rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;

using System.Xml;
using System.Reflection;

using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using Helium.Dal.Core.Repositories.Base;


using Helium.Abstractions.Types;

namespace Helium.Dal.Core.Repositories {
 /// <summary>
 /// Holds one connection at a time, so one instance should drive a single creation; each Create*
 /// call replaces connection and rep, and Dispose releases only the latest connection.
 /// </summary>
 public class CreateDatabaseRepository : ICreateDatabaseRepository, IDisposable {
  private readonly ICreateDatabaseHelper _createDatabaseHelper;
  private readonly IDatabaseHelpers _databaseHelpers;
  private readonly IExtendedLogging _extendedLogging;
  private readonly IConnectionProps _connectionProps;
  private readonly IImLog _log;
  private readonly IFromGenerator _fromGenerator;
  /// <summary>
  /// Set by each Create* method; CreateTables and its seeding helpers read DatabaseType from it, so
  /// they must not run before one of those methods has assigned it.
  /// </summary>
  private Connection connection;
  /// <summary>
  /// Every statement in CreateTables and its helpers runs through this repository, which is built
  /// over the current connection field.
  /// </summary>
  private RepositoryBase rep;
  /// <summary>
  /// Backing value for DatabaseType; change it only through the property, so the helper's copy
  /// stays the same.
  /// </summary>
  private DatabaseTypes _databaseType;

  /// <summary>
  /// The {0} and {1} slots are filled by string.Format, so callers must pass values already quoted
  /// or escaped for the engine; QuotedStr from the database helpers is used for the text slots.
  /// </summary>
  internal class SqlConstants {
   public const string SqlCreateSnapshot = "ALTER DATABASE [{0}] SET READ_COMMITTED_SNAPSHOT on";
   public const string SQL_SHOW_MYSQLDATABASES = "show databases like '{0}';";
   public const string SQL_CREATE_MYSQLDATABASE = "CREATE DATABASE `{0}`;";
   public const string SQL_GET_SQLSERVER_VERSION = "SELECT  SERVERPROPERTY('productversion')";
   public const string SQL_GET_SQLSERVER_DATABASES = "SELECT name FROM sys.databases";
   public const string SQL_CREATE_SQLSERVER_DATABASE = "CREATE DATABASE [{0}]";

   /// <summary>
   /// The parent slot takes either a numeric ID or the literal NULL; addGenreStyleCategory makes
   /// that choice.
   /// </summary>
   public const string SQL_ADD_CATEGORY =
    "INSERT INTO tblGenreStyles(genre_style_name, genre_style_parent_id) VALUES ({0}, {1});";

   public const string SQL_GET_CATEGORY_ID = "SELECT genre_style_id FROM tblGenreStyles WHERE genre_style_name={0}";
   public const string SQL_ADD_TO_STYLE_ID = "INSERT INTO tblGenreStyleMap (genre_name, genre_style_id) VALUES({0}, {1})";

   /// <summary>
   /// folder_id is always NULL here, so every row inserted with this statement has no folder.
   /// </summary>
   public const string SQL_ADD_SMP =
    "INSERT INTO tblSmps(Name, Comment, Definition, folder_id, User_ID) VALUES ({0}, {1}, {2}, NULL, {3});";
  }

  /// <summary>
  /// Passes null for the connection properties, log and from-generator; the Connection and
  /// RepositoryBase built later receive those nulls as they are.
  /// </summary>
  public CreateDatabaseRepository(ICreateDatabaseHelper createDatabaseHelper, IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging)
   : this(createDatabaseHelper, databaseHelpers, extendedLogging, null, null, null) {
  }

  /// <summary>
  /// Stores the dependencies only; no connection is opened until a Create* method runs.
  /// </summary>
  public CreateDatabaseRepository(ICreateDatabaseHelper createDatabaseHelper, IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging,
   IConnectionProps connectionProps, IImLog log, IFromGenerator fromGenerator) {
   _createDatabaseHelper = createDatabaseHelper;
   _databaseHelpers = databaseHelpers;
   _extendedLogging = extendedLogging;
   _connectionProps = connectionProps;
   _log = log;
   _fromGenerator = fromGenerator;
  }

  /// <summary>
  /// Builds a Connection from the given connection data plus the shared properties and log; the
  /// Create* methods change cd.Database around this call to choose which database the connection
  /// targets.
  /// </summary>
  private Connection NewConnection(IConnectionData cd) {
   return new Connection(cd, _connectionProps, _log);
  }

  private RepositoryBase NewRepository(Connection con) {
   return new RepositoryBase(con, _log, _extendedLogging, _connectionProps, _fromGenerator);
  }

  /// <summary>
  /// Null-safe, so disposing before any Create* call does nothing.
  /// </summary>
  public void Dispose() {
   connection?.Dispose();
  }

  /// <summary>
  /// Setting the type also sets it on the create-database helper, so the DDL strings it produces
  /// match the engine.
  /// </summary>
  public DatabaseTypes DatabaseType {
   get { return _databaseType; }
   set {
    _databaseType = value;
    _createDatabaseHelper.DatabaseType = value;
   }
  }



  /// <summary>
  /// Inserts eleven rating labels for the user, TextIndex 0 through 10 with TextType 0; index 0
  /// gets an empty label. The labels are placed between single quotes with no escaping, so each
  /// literal must not contain an apostrophe.
  /// </summary>
  private void createRatingNamesForDefaultUser(int userId) {
   string sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 0, "");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 1, "Terrible");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 2, "Bad");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 3, "Below Poor");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 4, "Poor");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 5, "Below Good");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 6, "Good");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 7, "Below Very Good");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 8, "Very Good");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 9, "Below Awesome");
   rep.ExecuteNonQuery(sql);

   sql = string.Format("INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({0}, {1}, '{2}', 0)", userId, 10, "Awesome");
   rep.ExecuteNonQuery(sql);
  }

  /// <summary>
  /// Wraps text as a SQL string literal: null becomes '' and each quote is doubled, so O'Brien
  /// becomes 'O''Brien'.
  /// </summary>
  private string QuotedStr(string str) {
   return "'" + (str ?? string.Empty).Replace("'", "''") + "'";
  }


  /// <summary>
  /// Seeds five release-type captions under the keys RELTYPE_1 to RELTYPE_5 in tblTexts.
  /// </summary>
  private void createDefaultReleaseTypeNames() {
   string sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("RELTYPE_1"), QuotedStr("Demo"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("RELTYPE_2"), QuotedStr("Podcast"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("RELTYPE_3"), QuotedStr("Projects"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("RELTYPE_4"), QuotedStr("Mashup"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("RELTYPE_5"), QuotedStr("Custom 5"));
   rep.ExecuteNonQuery(sql);
  }

  /// <summary>
  /// Seeds captions for CUSTOM_1 to CUSTOM_10, each named after its number.
  /// </summary>
  private void createDefaultCustomTextsNames() {
   string sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_1"), QuotedStr("Custom 1"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_2"), QuotedStr("Custom 2"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_3"), QuotedStr("Custom 3"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_4"), QuotedStr("Custom 4"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_5"), QuotedStr("Custom 5"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_6"), QuotedStr("Custom 6"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_7"), QuotedStr("Custom 7"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_8"), QuotedStr("Custom 8"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_9"), QuotedStr("Custom 9"));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_10"), QuotedStr("Custom 10"));
   rep.ExecuteNonQuery(sql);

   // The ten CUSTOM_MAP keys start with empty values, which QuotedStr turns into ''.
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_1"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_2"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_3"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_4"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_5"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_6"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_7"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_8"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_9"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
   sql = String.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("CUSTOM_MAP_10"), QuotedStr(""));
   rep.ExecuteNonQuery(sql);
  }



  /// <summary>
  /// Saves the image cache path under the IMAGECACHE key. On MySQL each backslash is doubled before
  /// quoting, so C:\img is stored as C:\img and not read as an escape sequence.
  /// </summary>
  private void setImageCachePath(string imageCachePath) {
   string sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", QuotedStr("IMAGECACHE"),
    QuotedStr(FixBackslashForMySql(imageCachePath, false)));
   rep.ExecuteNonQuery(sql);
  }

  /// <summary>
  /// Escapes backslashes only when the repository's connection is MySQL; other engines get the text
  /// back unchanged.
  /// </summary>
  private string FixBackslashForMySql(string data, bool isLikeQuery=false) {
   if (rep.Connection.DatabaseType != DatabaseTypes.MySQL) return data;

   string s = string.Empty;
   // A plain literal doubles each backslash (a\b becomes a\\b); a LIKE pattern needs four per
   // backslash (a\b becomes a\\\\b), because both the literal and the pattern consume one level of
   // escaping.
   if (!isLikeQuery)
    s = data.Replace("\\", "\\\\");
   else
    s = data.Replace("\\", "\\\\\\\\");
   return s;

  }

  /// <summary>
  /// Requires connection and rep to point at the new, empty database. Tables are created in an
  /// order where referenced tables such as users, groups, countries and genre styles come before
  /// the tables and rows that use them. The method always returns 0, and any statement that throws
  /// stops the run partway through.
  /// </summary>
  public int CreateTables(string imageCachePath, bool setDefaultPassword=false) {
   // The default user row must exist before GetReturnDefaultUserID can read its ID back below.
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblUsers());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultUser(setDefaultPassword));

   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblGroup());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblGroupRole());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblUserGroup());

   // Providers box the ID as either Int64 or Int32, so both cases are unboxed. Any other boxed
   // type, or null, makes the cast throw.
   var val = rep.ExecuteScalar(_createDatabaseHelper.GetReturnDefaultUserID());
   int adminUserId;
   if (val is long) {
    adminUserId =(int)((long) val);
   } else {
    adminUserId =(int)val;
   }

   // Create default group
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultGroup());
   // Same long-or-int handling as for the user ID; in the long branch the ID query is run a second
   // time and that second result is used.
   val = rep.ExecuteScalar(_createDatabaseHelper.GetReturnDefaultGroupID());
   int adminGroup=0;
   if (val is long) {
    adminGroup = (int)((long)rep.ExecuteScalar(_createDatabaseHelper.GetReturnDefaultGroupID()));
   } else {
    adminGroup = (int)val;
   }
   // The admin group gets role 1, Editing gets role 2 and "Move, rename and delete" gets role 3.
   // The default user joins all three groups.
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultGroupRole(adminGroup, 1));
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultUserGroup(adminUserId, adminGroup));

   // Create additional groups
   rep.ExecuteNonQuery("INSERT INTO tblGroup (GroupName) VALUES ('Editing')");
   // Starts at -1 but is always overwritten by the lookup below, or the cast throws.
   int editGroup = -1;
   val = rep.ExecuteScalar(_createDatabaseHelper.GetGroupID("Editing"));
   if (val is long) {
    editGroup =(int)((long)rep.ExecuteScalar(_createDatabaseHelper.GetGroupID("Editing")));
   } else {
    editGroup = (int)val;
   }
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultGroupRole(editGroup, 2));
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultUserGroup(adminUserId, editGroup));

   rep.ExecuteNonQuery("INSERT INTO tblGroup (GroupName) VALUES ('Move, rename and delete')");
   int renameGroup = -1;
   val = rep.ExecuteScalar(_createDatabaseHelper.GetGroupID("Move, rename and delete"));
   if (val is long) {
    renameGroup =(int)((long)rep.ExecuteScalar(_createDatabaseHelper.GetGroupID("Move, rename and delete")));
   } else {
    renameGroup = (int)val;
   }
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultGroupRole(renameGroup, 3));
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultUserGroup(adminUserId, renameGroup));

   // Countries and the genre-style tables are created before the tables that refer to them.
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblCountries());

   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateGenreStyle());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateGenreStyleMap());

   // The primary key and constraint on the genre style map are added only on SQL Server types;
   // SQLite cannot add a key to an existing table.
   if (connection.DatabaseType != DatabaseTypes.MySQL && connection.DatabaseType != DatabaseTypes.SQLite) {
    rep.ExecuteNonQuery(_createDatabaseHelper.Get324AlterTblGenreStyleMap_AddGenreStyleMapPK());
    rep.ExecuteNonQuery(_createDatabaseHelper.Get324AlterTblGenreStyleMap_AddGenreStyleMapConstraint());
   }

   // The helper supplies the text for each of these statements for the current engine; their order
   // is kept as written.
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblGenres());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblPlaylistFolders());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblPlaylists());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblWebradioFolders());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblWebradio());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblLabels());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblArtists());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblAlbums());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblArtistRelations());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblArtists_x_album());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblVolumes());

   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblDetail());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblComments());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblAddPaths());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblLyrics());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblHistory());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblEntries());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblCategories());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblCategory_x_Detail());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblLabels_x_Detail());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblGenre_x_Detail());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblArtists_x_Detail());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateAlbumReviewTable());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblVersion());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTemp());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblSmpFolders());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblSmps());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblArtistRating());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblAlbumRating());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblRating());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblPodcastFolders());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblPodcast());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblPodcastItems());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblServices());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblTemplates());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblID());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblUserTexts());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblUserMappings());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblFavPaths());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblBulk());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblTexts());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblVolume_x_detail());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblSettings());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblSyncJournal());
   // Indexes the sync journal by change time. This runs on every engine, so the statement must
   // stay portable.
   rep.ExecuteNonQuery("CREATE INDEX IDX_tblSyncJournal_ChangedAtUtc on tblSyncJournal(ChangedAtUtc)");
   // Stamps the new schema with the version the readers check. This runs only after tblVersion is
   // created.
   rep.ExecuteNonQuery(_createDatabaseHelper.GetInsertVersionSQL(Helium.Abstractions.Constants.HeliumDbConstants.CurrentDatabaseVersion()));
   // The default play queue row is inserted after the version stamp and after all tables it may
   // rely on exist.
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateDefaultPlayQueue());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblAlbumCollections());
   rep.ExecuteNonQuery(_createDatabaseHelper.GetCreateTblAlbumCollections_x_Albums());

   // The helper may return an empty string when the engine needs no extra album-artist index, in
   // which case nothing runs.
   string track3 = _createDatabaseHelper.GetAddTblAlbums_AlbumArtistIndex();
   if (!String.IsNullOrEmpty(track3)) {
    rep.ExecuteNonQuery(track3);
   }

   // Foreign-key lookup indexes are created on every engine except MySQL.
   if (connection.DatabaseType != DatabaseTypes.MySQL) {
    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblDetail_tblAlbums on tblDetail(album_id)");
    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblArtistRelations_tblArtists on tblArtistRelations(Artist_ID)");
    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblArtistRelations_tblArtists1 on tblArtistRelations(RelatedArtist_ID)");
    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblArtists_tblCountries on tblArtists(Country_ID)");
    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblArtist_x_Detail_tblArtists on tblArtist_x_Detail(Artist_ID)");
    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblArtist_x_Detail_tblDetail on tblArtist_x_Detail(Detail_ID)");
   }

   // These two album indexes are created on every engine, MySQL included.
   rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_album_id on tblDetail(album_id)");
   rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_album_id_detail_id on tblDetail(album_id, detail_id)");

   // The search and sort indexes below are skipped on MySQL. On other engines tblDetail(album_id)
   // ends up with both this set's index and the foreign-key index created above.
   if (connection.DatabaseType != DatabaseTypes.MySQL) {
    // path is fairly long, mysql cannot handle this
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_path on tblDetail(path)");
    // Used in searches
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_filename on tblDetail(filename)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_artist on tblDetail(artist)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_title on tblDetail(title)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_album on tblDetail(album)");
    // Used in seraches and ordering
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_artistsortorder on tblDetail(artistsortorder)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_titlesortorder on tblDetail(titlesortorder)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_albumsortorder on tblDetail(albumsortorder)");
    // Used in searches
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_genre on tblDetail(genre)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_publisher on tblDetail(publisher)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_remix on tblDetail(remix)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_grouping on tblDetail(grouping)");
    // Used in searches
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblAlbums_albumname on tblAlbums(AlbumName)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblAlbums_albumsortorder on tblAlbums(AlbumSortorder)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblAlbums_albumlabel on tblAlbums(AlbumLabel)");
    // Used in searches and ordering
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblArtists_artistname on tblArtists(ArtistName)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblArtists_artistsortorder on tblArtists(ArtistSortorder)");
    // Used for result ordering in merged view
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblAlbums_albumartist on tblAlbums(AlbumArtist)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblAlbums_artist_sortorder on tblAlbums(ArtistSortOrder)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblAlbums_album_path on tblAlbums(AlbumPath)");

    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_album_artist on tblDetail(AlbumArtist)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblDetail_album_artist_sort_order on tblDetail(AlbumArtistSortOrder)");

    // Used for view tracks
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblArtist_x_Detail_artist on tblArtist_x_Detail(artist)");
    rep.ExecuteNonQuery("CREATE INDEX IDX_tblArtist_x_Detail_artist_sortorder on tblArtist_x_Detail(ArtistSortOrder)");

    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblGenDet_Genre on tblGenre_x_detail(genre_id);");
    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblGenDet_Genre2 on tblGenre_x_detail(detail_id);");
    rep.ExecuteNonQuery("CREATE INDEX idx_fk_tblgen_gen on tblGenres(genrename);");
    rep.ExecuteNonQuery("CREATE INDEX idx_fk_tblgen_gen1 on tblGenres(genre_id);");

    // Used in sort order
    rep.ExecuteNonQuery("CREATE INDEX idx_tblcountry_countryid on tblCountries(country_id);");
    rep.ExecuteNonQuery("CREATE INDEX idx_tblcountry_countryname on tblCountries(countryname);");

    // Artist ratings Used for merged view sort order
    rep.ExecuteNonQuery("CREATE INDEX idx_artistrating_artist_id on tblartistrating(artist_id);");
    rep.ExecuteNonQuery("CREATE INDEX idx_FK_tblLdx on tbllabels_x_detail(detail_id)");
    rep.ExecuteNonQuery("CREATE INDEX idx_artistrating_user_id on tblartistrating(user_id);");

    rep.ExecuteNonQuery("CREATE INDEX IDX_artists_totalitems on tblArtists(TotalItems);"); // used for my rating order
   }

   // Default rows are seeded only after all tables exist, and they use the admin user ID read back
   // earlier.
   createRatingNamesForDefaultUser(adminUserId);
   createDefaultReleaseTypeNames();
   createDefaultCustomTextsNames();
   // An empty or null path writes no IMAGECACHE row, so the SQLite and Compact paths, which pass
   // String.Empty, never store one.
   if (!String.IsNullOrEmpty(imageCachePath))
    setImageCachePath(imageCachePath);


   // Genre style categories and mappings are skipped for SQL Server Compact.
   if (connection.DatabaseType != DatabaseTypes.SQLServerCompact)
    createGenreStyleMappings();
   createDefaultSmps(adminUserId);

   // The result is always 0; failures surface only as exceptions from the statements above.
   return 0;
  }

  /// <summary>
  /// Returns the result of the engine-specific method. SQLite, PostgreSQL and any other type are
  /// not handled here and return false without touching a database.
  /// </summary>
  public bool CreateDatabase(IConnectionData connectionData, String imageCachePath) {
   _createDatabaseHelper.DatabaseType = connectionData.DatabaseType;
   switch (connectionData.DatabaseType) {
    case DatabaseTypes.SQLServerCompact:
     return CreateSqlServerCompactDb(connectionData);

    case DatabaseTypes.SQLServer:
     return CreateSqlServerDb(connectionData, imageCachePath);

    case DatabaseTypes.MySQL:
     return CreateMySqldb(connectionData, imageCachePath);

    default:
     return false;
   }
  }

  /// <summary>
  /// Creates the database on the connection's engine with no image cache path. SQLite creates
  /// the file; the other engines create the named database on the server.
  /// </summary>
  public void CreateDatabase(IConnectionData connectionData, bool setDefaultPassword) {
   // Passes String.Empty as the image cache path, so no IMAGECACHE row is written. Engine results
   // are discarded, and PostgreSQL or any other type does nothing.
   _createDatabaseHelper.DatabaseType = connectionData.DatabaseType;
   switch (connectionData.DatabaseType) {
    case DatabaseTypes.SQLite:
     CreateSqliteDb(connectionData, setDefaultPassword);
     break;
    case DatabaseTypes.SQLServerCompact:
     CreateSqlServerCompactDb(connectionData, setDefaultPassword);
     break;
    case DatabaseTypes.SQLServer:
     CreateSqlServerDb(connectionData, string.Empty, setDefaultPassword);
     break;
    case DatabaseTypes.MySQL:
     CreateMySqldb(connectionData, string.Empty, setDefaultPassword);
     break;
   }
  }

  /// <summary>
  /// Like SQL Server Compact, creation only proceeds when the file is absent; opening the
  /// connection creates it.
  /// </summary>
  public bool CreateSqliteDb(IConnectionData cd, bool setDefaultPassword = false) {
   // Returns false and creates nothing when the file already exists. In that case connection and
   // rep keep whatever they held before.
   DatabaseType = DatabaseTypes.SQLite;

   if (File.Exists(cd.Filename)) {
    return false;
   }

   connection = NewConnection(cd);
   rep = NewRepository(connection);

   CreateTables(String.Empty, setDefaultPassword);

   return true;
  }

  /// <summary>
  /// Creates only the PostgreSQL database, without tables, reaching the server through its
  /// postgres maintenance database.
  /// </summary>
  public void CreateEmptyPostgreDatabase(IConnectionData cd) {
   // The connection is built while cd.Database reads "postgres", and the original name is restored
   // right after, so the caller's connection data ends unchanged.
   DatabaseType = DatabaseTypes.PostgreSQL;

   string dbName = cd.Database;
   cd.Database = "postgres";
   connection = NewConnection(cd);
   rep = NewRepository(connection);
   cd.Database = dbName;

   // Double quotes in the name are doubled to stay inside the quoted identifier; for example my"db
   // becomes "my""db". The connection is disposed afterwards, but the field still refers to it.
   rep.ExecuteNonQueryUsingSameCon(String.Format("CREATE DATABASE \"{0}\"", dbName.Replace("\"", "\"\"")));
   connection.Dispose();
  }

  /// <summary>
  /// Returns false when the file already exists or when the engine fails to create it. Exception
  /// details are dropped.
  /// </summary>
  public bool CreateSqlServerCompactDb(IConnectionData cd, bool setDefaultPassword=false) {
   DatabaseType = DatabaseTypes.SQLServerCompact;

   if (!File.Exists(cd.Filename)) {
    try {
     // LCID=1035 is passed to the engine as written.
     string connectionString = String.Format("DataSource=\"{0}\";LCID=1035", cd.Filename);
     SqlCeEngine engine = new SqlCeEngine(connectionString);
     engine.CreateDatabase();
    }
    catch (Exception) {
     return false;
    }
   } else {
    return false;
   }

   // Create a connection and create all tables
   connection = NewConnection(cd);
   rep = NewRepository(connection);

   CreateTables(String.Empty, setDefaultPassword);

   return true;
  }

  public bool CreateMySqldb(IConnectionData cd, string imageCachePath, bool setDefaultPassword=false) {
   DatabaseType = DatabaseTypes.MySQL;

   // The server connection is made with an empty database name so CREATE DATABASE can run before
   // the target exists. The name is put back before reconnecting below.
   string dbName = cd.Database;
   cd.Database = String.Empty;
   connection = NewConnection(cd);
   rep = NewRepository(connection);
   cd.Database = dbName;

   // Any backtick in the name is doubled so it stays inside the quoted identifier.
   // For example, a`b becomes `a``b`.
   string sql = String.Format("CREATE DATABASE `{0}`;", cd.Database.Replace("`", "``"));
   rep.ExecuteNonQueryUsingSameCon(sql);
   connection.Dispose();

   // This second connection includes the database name, so CreateTables runs inside the new
   // database.
   connection = NewConnection(cd);
   rep = NewRepository(connection);

   CreateTables(imageCachePath, setDefaultPassword);

   return true;
  }

  /// <summary>
  /// Follows the same connect-create-reconnect sequence as MySQL. If the database already exists,
  /// CREATE DATABASE is expected to throw and the method never returns false.
  /// </summary>
  public bool CreateSqlServerDb(IConnectionData cd, String imageCachePath, bool setDefaultPassword = false) {
   DatabaseType = DatabaseTypes.SQLServer;

   string dbName = cd.Database;
   cd.Database = string.Empty;
   connection = NewConnection(cd);
   rep = NewRepository(connection);
   cd.Database = dbName;

   // The name is lowercased and each ] is doubled; for example My]Db becomes CREATE DATABASE
   // [my]]db]. The reconnect below uses cd.Database in its original case.
   String checkCreateDatabase = String.Format(SqlConstants.SQL_CREATE_SQLSERVER_DATABASE, cd.Database.ToLower().Replace("]", "]]"));
   rep.ExecuteNonQueryUsingSameCon(checkCreateDatabase);
   connection.Dispose();

   connection = NewConnection(cd);
   rep = NewRepository(connection);

   CreateTables(imageCachePath, setDefaultPassword);

   return true;
  }

  /// <summary>
  /// Inserts a category and returns its ID by looking it up by name. A parentId of -1 stores a NULL
  /// parent, which marks a top-level category.
  /// </summary>
  private int addGenreStyleCategory(string catName, int parentId) {
   string sql;
   if (parentId == -1)
    sql = String.Format(SqlConstants.SQL_ADD_CATEGORY, _databaseHelpers.QuotedStr(catName), "NULL");
   else
    sql = String.Format(SqlConstants.SQL_ADD_CATEGORY,  _databaseHelpers.QuotedStr(catName), parentId);
   rep.ExecuteNonQuery(sql);

   // Stays -1 when the lookup returns null or a boxed type other than int or long. If the name
   // already exists more than once, ExecuteScalar takes the first row's value.
   int catId = -1;
   object obj = rep.ExecuteScalar(String.Format(SqlConstants.SQL_GET_CATEGORY_ID, _databaseHelpers.QuotedStr(catName)));
   if (obj is int)
    catId = (int) obj;
   else if (obj is long) {
    long l = (long) obj;
    catId = (int) l;
   }
   return catId;
  }

  /// <summary>
  /// Links a genre name to a style ID in tblGenreStyleMap; the genre is quoted, the ID is written
  /// as a number.
  /// </summary>
  private void addToMapTable(string genre, int styleId) {
   string sql = string.Format(SqlConstants.SQL_ADD_TO_STYLE_ID, _databaseHelpers.QuotedStr(genre), styleId);
   rep.ExecuteNonQuery(sql);
  }

  /// <summary>
  /// Pairs a name read from the XML with the ID the database assigned to it, so later passes can
  /// find parents and styles by name.
  /// </summary>
  internal class CategoryMapObject {
   public int ID;
   public string Name;
  }

  /// <summary>
  /// Runs in two passes. The first inserts categories, then styles under their parent categories.
  /// The second maps genres to those styles. Matching by name is exact and case-sensitive, and Find
  /// uses the first match.
  /// </summary>
  private void createGenreStyleMappings() {
   List<CategoryMapObject> cats = new List<CategoryMapObject>();
   List<CategoryMapObject> styles = new List<CategoryMapObject>();

   // Any exception ends the import silently and leaves rows already inserted in place. A node
   // without the expected attribute throws here, because GetNamedItem returns null and .Value is
   // then read.
   try {
    XmlDocument doc;

    // Get assembly to get resource from
    Assembly executingAssembly = Assembly.GetExecutingAssembly();

    // Open xml file with categories
    Stream stream = executingAssembly.GetManifestResourceStream("Talrofen.Dal.Resources.defaultstyles.xml");
    // A missing styles resource skips both category and style creation, and the mapping pass then
    // finds no styles to map.
    if (stream != null) {
     doc = new XmlDocument();
     doc.Load(stream);

     // Each direct child of categories becomes a top-level row. Its name attribute is required.
     XmlNode n = doc.SelectSingleNode("//top/categories");
     XmlNode c = n.FirstChild;

     while (c != null) {
      CategoryMapObject o = new CategoryMapObject();

      string val = c.Attributes.GetNamedItem("name").Value;
      int id = addGenreStyleCategory(val, -1);
      o.ID = id;
      o.Name = val;
      cats.Add(o);

      c = c.NextSibling;
     }

     n = doc.SelectSingleNode("//top/styles");
     c = n.FirstChild;

     // A style whose parent name matches no category inserted above is skipped, so it gets no row
     // and cannot be mapped.
     while (c != null) {
      string name = c.Attributes.GetNamedItem("name").Value;
      string parentName = c.Attributes.GetNamedItem("parent").Value;

      CategoryMapObject obj = cats.Find(item => item.Name == parentName);
      if (obj != null) {
       CategoryMapObject newObj = new CategoryMapObject();
       int id = addGenreStyleCategory(name, obj.ID);
       newObj.Name = name;
       newObj.ID = id;
       styles.Add(newObj);
      }

      c = c.NextSibling;
     }

    }

    // Parse mapping tree
    stream = executingAssembly.GetManifestResourceStream("Talrofen.Dal.Resources.genrestylemap.xml");
    // Each child of the root needs genre and style attributes. Entries whose style was not created
    // above are skipped.
    if (stream != null) {
     doc = new XmlDocument();
     doc.Load(stream);

     XmlNode c = doc.DocumentElement.FirstChild;
     while (c != null) {
      string genre = c.Attributes.GetNamedItem("genre").Value;
      string style = c.Attributes.GetNamedItem("style").Value;

      CategoryMapObject obj = styles.Find(item => item.Name == style);
      if (obj != null) {
       addToMapTable(genre, obj.ID);
      }

      c = c.NextSibling;
     }
    }
   }
   catch (Exception) {
   }
  }

  /// <summary>
  /// Adds one tblSmps row per embedded resource whose name after the namespace prefix starts with
  /// smp-. The comment is Default, the definition is the resource's full text and the owner is the
  /// given user. Exceptions are not caught here and abort CreateTables.
  /// </summary>
  private void createDefaultSmps(int userId) {
   Assembly assembly = Assembly.GetExecutingAssembly();
   // Resources are processed in the order GetManifestResourceNames returns them.
   String[] names = assembly.GetManifestResourceNames();

   foreach (String s in names) {
    String fileName = s.Replace("Talrofen.Dal.Resources.", "");

    if (fileName.StartsWith("smp-")) {
     // Replace removes every occurrence, not only the prefix and suffix: smp-Recent.xml becomes
     // Recent.
     fileName = fileName.Replace("smp-", "").Replace(".xml", "");

     Stream stream = assembly.GetManifestResourceStream(s);
     if (stream != null) {
      StreamReader reader = new StreamReader(stream);
      string content = reader.ReadToEnd();

      string sql = string.Format(SqlConstants.SQL_ADD_SMP,
       _databaseHelpers.QuotedStr(fileName),
       _databaseHelpers.QuotedStr("Default"),
       _databaseHelpers.QuotedStr(content),
       userId);

      rep.ExecuteNonQuery(sql);
     }
    }
   }
  }

 }
}
