/*
 * Builds SQL text that creates and seeds a schema of users, groups, albums, artists, tracks,
 * playlists, podcasts and related tables on SQL Server, SQL Server Compact, SQLite or MySQL. Most
 * methods switch on the DatabaseType property, which the caller sets first. The SQL Server,
 * Compact and SQLite cases share one statement whose key column comes from IdentityColumn. MySQL
 * gets its own copy with AUTO_INCREMENT, unsigned TINYINTs, TEXT or LONGBLOB and an InnoDB/utf8
 * suffix, and any other value yields an empty string. The methods only return strings: the caller
 * runs them, and must create referenced tables before the tables whose foreign keys point at them.
 * Seeding works in steps: insert the default user and group, read their IDs back with the query
 * methods, then pass those IDs into the user-group and group-role inserts.
 */
using System;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Dal.Core.Helpers
{
    /// <summary>
    /// Implements two ICreateDatabaseHelper interfaces from different namespaces with one set of
    /// public methods, so a reference through either interface reaches the same instance and the
    /// same DatabaseType setting.
    /// </summary>
    public class CreateDatabaseHelper : ICreateDatabaseHelper, Helium.Abstractions.Interfaces.Dal.ICreateDatabaseHelper
    {
        /// <summary>
        /// Selects the dialect for every switch below and for IdentityColumn, so it must be set
        /// before any Get method is called. A value other than SQLServer, SQLite, SQLServerCompact
        /// or MySQL makes the switching methods return an empty string rather than throw. The three
        /// methods that take an activeType argument switch on that argument but still read this
        /// property through IdentityColumn.
        /// </summary>
        public DatabaseTypes DatabaseType { get; set; }

        /// <summary>
        /// Used only by GetGroupID and GetInsertVersionSQL, which pass string values through
        /// QuotedStr before splicing them into SQL; every other method builds its text from
        /// literals and integers.
        /// </summary>
        private readonly IDatabaseHelpers _databaseHelpers;

        /// <summary>
        /// The auto-numbered key column. SQLite numbers an INTEGER PRIMARY KEY column itself.
        /// </summary>
        private string IdentityColumn => DatabaseType == DatabaseTypes.SQLite ? "INTEGER NOT NULL" : "INT IDENTITY (1, 1) NOT NULL";

        /// <summary>
        /// mySql table properties
        /// </summary>
        private const string MYSQL_TABLEPROPERTIES = " ENGINE=INNODB DEFAULT CHARSET = utf8";
        /// <summary>
        /// Length of the NVARCHAR path-like columns: the picture paths of labels, artists and
        /// albums, AlbumPath, tblDetail.path, tblBulk.path, tblAddPaths.Path and tblVolumes.path.
        /// Changing it affects only tables created afterwards; existing tables keep the width they
        /// were created with.
        /// </summary>
        private const int FIELD_MAX_LENGTH = 512;

        /// <summary>
        /// Stores the helper without a null check; a null value only surfaces when GetGroupID or
        /// GetInsertVersionSQL dereference it.
        /// </summary>
        public CreateDatabaseHelper(IDatabaseHelpers databaseHelpers)
        {
            _databaseHelpers = databaseHelpers;
        }

        /// <summary>
        /// Creates tblUser, which most user-owned tables reference through User_ID, so it has to
        /// exist before those. Example with DatabaseType = SQLite: {0} becomes "INTEGER NOT NULL",
        /// giving "User_ID INTEGER NOT NULL PRIMARY KEY", which SQLite numbers itself. With
        /// SQLServer the same spot reads "INT IDENTITY (1, 1) NOT NULL".
        /// </summary>
        public string GetCreateTblUsers()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    // The three non-MySQL dialects share this text: {1} gives TINYINT for the
                    // DefaultUser flag and {2} gives IMAGE for Avatar, so only the key column
                    // differs between them, through IdentityColumn.
                    return string.Format(@"CREATE TABLE tblUser ( User_ID {0} PRIMARY KEY, VisualName NVARCHAR(128) NOT NULL, UserName NVARCHAR(128) NOT NULL, UserPassword NVARCHAR(128) NULL, DefaultUser {1}, Avatar {2} NULL )",
                        IdentityColumn, "TINYINT", "IMAGE");
                // MySQL gets an unsigned TINYINT for DefaultUser and LONGBLOB in place of IMAGE.
                // The InnoDB/utf8 suffix is written inline here, matching MYSQL_TABLEPROPERTIES
                // without its leading space.
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblUser ( User_ID {0} PRIMARY KEY, VisualName NVARCHAR(128) NOT NULL, UserName NVARCHAR(128) NOT NULL, UserPassword NVARCHAR(128) NULL, DefaultUser {1}, Avatar {2} NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED", "LONGBLOB");                
                // Any other DatabaseType yields string.Empty; the methods below return "", which
                // is the same value.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Seeds one default user with DefaultUser = 1, the flag GetReturnDefaultUserID later
        /// selects on. The same INSERT serves all four dialects because it uses only plain
        /// literals. User_ID is left for the identity or auto-increment column to fill, so on a
        /// fresh table this row becomes ID 1.
        /// </summary>
        public string GetCreateDefaultUser(bool setDefaultPassword = false)
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                case DatabaseTypes.MySQL:
                    // With setDefaultPassword the literal "admin" is run through
                    // PasswordProvider.Encrypt, and the result is placed between single quotes as
                    // UserPassword. The encrypted text has to fit NVARCHAR(128). Without the flag
                    // the column is left out of the INSERT and stays NULL, as tblUser allows.
                    if(setDefaultPassword)
                    {
                        //If defaultpassword we add the default admin password.
                        PasswordProvider pwPro = new PasswordProvider();
                        var encPw = pwPro.Encrypt("admin");
                        return string.Format(@"INSERT INTO tblUser (VisualName, UserName, DefaultUser, UserPassword) VALUES ('Default', 'Default', 1, '{0}')", encPw);
                    }
                    return string.Format(@"INSERT INTO tblUser (VisualName, UserName, DefaultUser) VALUES ('Default', 'Default', 1)");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Inserts the system play-queue playlist with System = 1 for User_ID 1. That hard-coded ID
        /// is the default user only when that user was the first row inserted into a freshly
        /// created tblUser. Run this after GetCreateTblPlaylists and after the default user insert,
        /// since tblPlaylists.User_ID references tblUser.
        /// </summary>
        public string GetCreateDefaultPlayQueue()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                case DatabaseTypes.MySQL:
                    return "INSERT INTO tblPlaylists (Name, System, User_ID) VALUES ('Now Playing', 1, 1)";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Creates tblGroup, the parent table of tblGroupRole and tblUserGroup. Both of those
        /// cascade deletes and updates from it, so it must be created before them.
        /// </summary>
        public string GetCreateTblGroup()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblGroup ( Group_ID {0} PRIMARY KEY, GroupName NVARCHAR(255) NOT NULL )",
                        IdentityColumn);
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblGroup ( Group_ID {0} PRIMARY KEY, GroupName NVARCHAR(255) NOT NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Links a group to a role ID. Only Group_ID is a foreign key; Role_ID is a plain INT with
        /// no referenced table in this schema, so any integer is accepted. Deleting a group removes
        /// its rows here through ON DELETE CASCADE.
        /// </summary>
        public string GetCreateTblGroupRole()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblGroupRole ( GroupRole_ID {0} PRIMARY KEY, Group_ID INT NOT NULL, Role_ID INT NOT NULL, CONSTRAINT FK_tblGR_Group FOREIGN KEY (Group_ID) REFERENCES tblGroup (Group_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblGroupRole ( GroupRole_ID {0} PRIMARY KEY, Group_ID INT NOT NULL, Role_ID INT NOT NULL, CONSTRAINT FK_tblGR_Group FOREIGN KEY (Group_ID) REFERENCES tblGroup (Group_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                         "INT AUTO_INCREMENT NOT NULL");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Join table between users and groups with cascading foreign keys to both tblGroup and
        /// tblUser, so both must already exist where the engine checks references at creation time.
        /// Removing a user or a group deletes its link rows.
        /// </summary>
        public string GetCreateTblUserGroup()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblUserGroup ( UserGroup_ID {0} PRIMARY KEY, User_ID INT NOT NULL, Group_ID INT NOT NULL, CONSTRAINT FK_tblUG_Group FOREIGN KEY (Group_ID) REFERENCES tblGroup (Group_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblUG_User FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn); //important the space!
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblUserGroup ( UserGroup_ID {0} PRIMARY KEY, User_ID INT NOT NULL, Group_ID INT NOT NULL, CONSTRAINT FK_tblUG_Group FOREIGN KEY (Group_ID) REFERENCES tblGroup (Group_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblUG_User FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL "); //important the space!
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reads back the seeded user's ID through the DefaultUser flag rather than assuming a
        /// value. If several rows carry DefaultUser = 1 the query returns all of them, and the
        /// caller has to pick one.
        /// </summary>
        public string GetReturnDefaultUserID()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                case DatabaseTypes.MySQL:
                    return string.Format(@"SELECT User_ID FROM tblUser WHERE DefaultUser=1");
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Seeds the Administrator group. Its ID is then fetched with GetReturnDefaultGroupID or
        /// GetGroupID and passed into GetCreateDefaultGroupRole and GetCreateDefaultUserGroup.
        /// </summary>
        public string GetCreateDefaultGroup()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                case DatabaseTypes.MySQL:
                    return string.Format(@"INSERT INTO tblGroup (GroupName) VALUES ('Administrator')");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Fetches one Group_ID. SQL Server and SQL Server Compact use TOP 1, SQLite and MySQL use
        /// LIMIT, because neither syntax is accepted by the other pair. The query has no WHERE or
        /// ORDER BY, so it names the Administrator group only when that is the single row, as it is
        /// right after GetCreateDefaultGroup.
        /// </summary>
        public string GetReturnDefaultGroupID()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format("SELECT TOP 1 Group_ID FROM tblGroup");
                case DatabaseTypes.SQLite:
                case DatabaseTypes.MySQL:
                    // LIMIT 0,1 means skip 0 rows and return 1, so this yields the same single row
                    // that TOP 1 yields above.
                    return string.Format("SELECT Group_ID FROM tblGroup LIMIT 0,1");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Both IDs are formatted straight into the VALUES list as integers, so no quoting is
        /// needed. Example: groupID 1 and roleID 5 give "INSERT INTO tblGroupRole (Group_ID,
        /// Role_ID) VALUES(1, 5)". groupID must already exist in tblGroup, or the foreign key
        /// rejects the row where foreign keys are enforced.
        /// </summary>
        public string GetCreateDefaultGroupRole(int groupID, int roleID)
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                case DatabaseTypes.MySQL:
                    return string.Format(@"INSERT INTO tblGroupRole (Group_ID, Role_ID) VALUES({0}, {1})", groupID, roleID);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same pattern as GetCreateDefaultGroupRole, for the user-group link: userID 1 and groupID
        /// 1 give "VALUES(1, 1)". Both IDs must exist in tblUser and tblGroup, which this table's
        /// foreign keys reference.
        /// </summary>
        public string GetCreateDefaultUserGroup(int userID, int groupID)
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                case DatabaseTypes.MySQL:
                    return string.Format(@"INSERT INTO tblUserGroup (User_ID, Group_ID) VALUES({0}, {1})", userID, groupID);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Looks a group up by name. Unlike the integer IDs elsewhere, the name goes through
        /// _databaseHelpers.QuotedStr before being spliced into the WHERE clause. No match yields
        /// an empty result rather than an error. Duplicate names yield several rows, because
        /// GroupName has no unique constraint.
        /// </summary>
        public string GetGroupID(string groupName)
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                case DatabaseTypes.MySQL:
                    return string.Format(@"SELECT Group_ID FROM tblGroup WHERE GroupName={0}", _databaseHelpers.QuotedStr(groupName));
                default:
                    return "";
            }
        }

        /// <summary>
        /// Creates tblCountries, which tblLabels and tblArtists reference through Country_ID, so it
        /// must be created before both. CountryName may be NULL and is not unique.
        /// </summary>
        public string GetCreateTblCountries()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblCountries ( Country_ID {0} PRIMARY KEY, CountryName NVARCHAR(128)  NULL )", IdentityColumn);
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblCountries ( Country_ID {0} PRIMARY KEY, CountryName NVARCHAR(128)  NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8", "INT AUTO_INCREMENT NOT NULL");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Genre styles form a tree: genre_style_parent_id references genre_style_id in the same
        /// table, without cascade, and NULL marks a root. The definition column is NTEXT, or TEXT
        /// on MySQL, which has no NTEXT type.
        /// </summary>
        public string GetCreateGenreStyle()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblGenreStyles (  genre_style_id {0} PRIMARY KEY,   genre_style_name NVARCHAR(255) NULL,   genre_style_definition {1} NULL,   genre_style_parent_id INT  NULL,    CONSTRAINT FK_tblGenreStyles_tblGenreStyles FOREIGN KEY(genre_style_parent_id) REFERENCES tblGenreStyles(genre_style_id) )",
                        IdentityColumn,
                        "NTEXT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblGenreStyles (  genre_style_id {0} PRIMARY KEY,   genre_style_name NVARCHAR(255) NULL,   genre_style_definition {1} NULL,   genre_style_parent_id INT  NULL,    CONSTRAINT FK_tblGenreStyles_tblGenreStyles FOREIGN KEY(genre_style_parent_id) REFERENCES tblGenreStyles(genre_style_id) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TEXT");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Maps free-text genre names to a style ID with neither a key nor a foreign key, so
        /// duplicate and NULL pairs are accepted. A surrogate key is added afterwards by the two
        /// Get324AlterTblGenreStyleMap methods.
        /// </summary>
        public string GetCreateGenreStyleMap()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return "CREATE TABLE tblGenreStyleMap (  genre_name NVARCHAR(255) NULL,   genre_style_id INT NULL )";
                case DatabaseTypes.MySQL:
                    return "CREATE TABLE tblGenreStyleMap (  genre_name NVARCHAR(255) NULL,   genre_style_id INT NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Adds the GenreStyleMapPK column. {0} is filled with an empty string, which leaves two
        /// spaces after ADD, e.g. SQL Server gets "ALTER TABLE tblGenreStyleMap ADD
        /// GenreStyleMapPK INT IDENTITY (1, 1) NOT NULL". MySQL needs UNIQUE here because an
        /// AUTO_INCREMENT column must be indexed. The primary key itself comes only from the
        /// constraint statement that follows.
        /// </summary>
        public string Get324AlterTblGenreStyleMap_AddGenreStyleMapPK()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"ALTER TABLE tblGenreStyleMap ADD {0} GenreStyleMapPK {1} ","", IdentityColumn);
                case DatabaseTypes.MySQL:
                    return string.Format(@"ALTER TABLE tblGenreStyleMap ADD {0} GenreStyleMapPK {1} ", "", "INT AUTO_INCREMENT NOT NULL UNIQUE");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Makes GenreStyleMapPK the primary key, so it must run after
        /// Get324AlterTblGenreStyleMap_AddGenreStyleMapPK has added the column. It ignores
        /// DatabaseType and returns this text for every value, including the ones the other methods
        /// answer with an empty string.
        /// </summary>
        public string Get324AlterTblGenreStyleMap_AddGenreStyleMapConstraint()
        {
            return "ALTER TABLE tblGenreStyleMap ADD CONSTRAINT PK_tblGenreStyleMap PRIMARY KEY (GenreStyleMapPK)";
        }

        /// <summary>
        /// Creates tblGenres, whose genre_style_id refers to tblGenreStyles, so the styles table
        /// must come first. The reference has no cascade clause and allows NULL for genres without
        /// a style.
        /// </summary>
        public string GetCreateTblGenres()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblGenres ( Genre_ID {0} PRIMARY KEY, GenreName NVARCHAR(255)  NULL, GenreDefinition {1}  NULL, genre_style_id INT NULL, CONSTRAINT FK_tblGenres_tblGenreStyles FOREIGN KEY (genre_style_id) REFERENCES tblGenreStyles (genre_style_id) )",
                        IdentityColumn, 
                        "NTEXT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblGenres ( Genre_ID {0} PRIMARY KEY, GenreName NVARCHAR(255)  NULL, GenreDefinition {1}  NULL, genre_style_id INT NULL, CONSTRAINT FK_tblGenres_tblGenreStyles FOREIGN KEY (genre_style_id) REFERENCES tblGenreStyles (genre_style_id) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL",
                        "TEXT");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Folder tree for playlists. folder_parent_id is a plain INT with no foreign key, while
        /// User_ID cascades from tblUser, so removing a user removes that user's folders.
        /// tblPlaylists references this table and is created after it.
        /// </summary>
        public string GetCreateTblPlaylistFolders()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblPlaylistFolders (  folder_id {0} PRIMARY KEY,   folder_name NVARCHAR(128) NOT NULL,   folder_parent_id INT NULL,   User_ID INT NOT NULL, CONSTRAINT FK_tblPlsf_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblPlaylistFolders (  folder_id {0} PRIMARY KEY,   folder_name NVARCHAR(128) NOT NULL,   folder_parent_id INT NULL,   User_ID INT NOT NULL, CONSTRAINT FK_tblPlsf_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Playlists belong to a user and optionally to a folder. Deleting a folder cascades to its
        /// playlists. The User_ID reference has no ON DELETE clause, so the engine's default action
        /// applies to it. System defaults to 0; GetCreateDefaultPlayQueue inserts the row with
        /// System = 1.
        /// </summary>
        public string GetCreateTblPlaylists()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblPlaylists ( Playlist_ID {0} PRIMARY KEY, Name NVARCHAR(128)  NULL, Comment NVARCHAR(255)  NULL, System {1} NULL DEFAULT 0, folder_id INT NULL, User_ID INT NOT NULL, Shared INT  NULL, Sync INT NULL, locked INT NULL, created DateTime NULL, CONSTRAINT FK_tblPlaylists_tblPlaylistsFolder FOREIGN KEY (folder_id) REFERENCES tblPlaylistFolders (folder_id) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblPls_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) )",
                        IdentityColumn, "TINYINT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblPlaylists ( Playlist_ID {0} PRIMARY KEY, Name NVARCHAR(128)  NULL, Comment NVARCHAR(255)  NULL, System {1} NULL DEFAULT 0, folder_id INT NULL, User_ID INT NOT NULL, Shared INT  NULL, Sync INT NULL, locked INT NULL, created DateTime NULL, CONSTRAINT FK_tblPlaylists_tblPlaylistsFolder FOREIGN KEY (folder_id) REFERENCES tblPlaylistFolders (folder_id) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblPls_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same folder layout as tblPlaylistFolders, for web radio entries: User_ID cascades from
        /// tblUser and folder_parent_id is not checked against any table.
        /// </summary>
        public string GetCreateTblWebradioFolders()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblWebradioFolders (  folder_id {0} PRIMARY KEY,   folder_name NVARCHAR(128) NOT NULL,   folder_parent_id INT NULL,   User_ID INT NOT NULL, CONSTRAINT FK_tblwrf_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblWebradioFolders (  folder_id {0} PRIMARY KEY,   folder_name NVARCHAR(128) NOT NULL,   folder_parent_id INT NULL,   User_ID INT NOT NULL, CONSTRAINT FK_tblwrf_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Web radio stations, each with an optional folder (cascading from tblWebradioFolders) and
        /// an owning user (no cascade). Create it after tblWebradioFolders and tblUser.
        /// </summary>
        public string GetCreateTblWebradio()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblWebradio ( webradio_id {0} PRIMARY KEY, Address NVARCHAR(255)  NULL, Title NVARCHAR(255)  NULL, folder_id INT NULL, User_ID INT NOT NULL, Shared INT  NULL, CONSTRAINT FK_tblWebradio_tblWebradioFolder FOREIGN KEY (folder_id) REFERENCES tblWebradioFolders (folder_id) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblWr_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) )",
                        IdentityColumn, "TINYINT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblWebradio ( webradio_id {0} PRIMARY KEY, Address NVARCHAR(255)  NULL, Title NVARCHAR(255)  NULL, folder_id INT NULL, User_ID INT NOT NULL, Shared INT  NULL, CONSTRAINT FK_tblWebradio_tblWebradioFolder FOREIGN KEY (folder_id) REFERENCES tblWebradioFolders (folder_id) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblWr_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Labels carry an optional Country_ID reference to tblCountries and a ParentLabel INT that
        /// is not a foreign key. Placeholders: {0} is the key, {1} is Profile as NTEXT or TEXT, and
        /// {2} is FIELD_MAX_LENGTH (512), the LabelPicturePath length.
        /// </summary>
        public string GetCreateTblLabels()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblLabels ( Label_ID {0} PRIMARY KEY, Country_ID INT  NULL, LabelName NVARCHAR(64)  NULL, Profile {1}  NULL, LabelURL NVARCHAR(255)  NULL, LabelPicturePath NVARCHAR({2}) NULL, ContactInfo NVARCHAR(255) NULL, ParentLabel INT NULL, Formed INT NULL, Disbanded INT NULL, CONSTRAINT FK_tblLabels_tblCountries FOREIGN KEY(Country_ID) REFERENCES tblCountries(Country_ID) )",
                        IdentityColumn, "NTEXT", FIELD_MAX_LENGTH);
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblLabels ( Label_ID {0} PRIMARY KEY, Country_ID INT  NULL, LabelName NVARCHAR(64)  NULL, Profile {1}  NULL, LabelURL NVARCHAR(255)  NULL, LabelPicturePath NVARCHAR({2}) NULL, ContactInfo NVARCHAR(255) NULL, ParentLabel INT NULL, Formed INT NULL, Disbanded INT NULL, CONSTRAINT FK_tblLabels_tblCountries FOREIGN KEY(Country_ID) REFERENCES tblCountries(Country_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TEXT", FIELD_MAX_LENGTH);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Placeholders are filled out of column order. {6}, the last argument (FIELD_MAX_LENGTH),
        /// appears early as the ArtistPicturePath length. {1} and {5} are NTEXT or TEXT for
        /// Biography and PictureSettings, and {2} to {4} are the three TINYINT flags. When adding a
        /// column, keep indexes and arguments in step: an index past the argument list makes
        /// string.Format throw FormatException.
        /// </summary>
        public string GetCreateTblArtists()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblArtists ( Artist_ID {0} PRIMARY KEY, Country_ID INT  NULL, ArtistName NVARCHAR(255)  NULL, ArtistSortorder NVARCHAR(255)  NULL, ArtistPicturePath NVARCHAR({6})  NULL, Biography {1}  NULL, Formed INT  NULL, Disbanded INT  NULL, FormedDate NVARCHAR(4)  NULL, DisbandedDate NVARCHAR(4)  NULL, ArtistURL NVARCHAR(255)  NULL, BornName NVARCHAR(128)  NULL, IsArtist {2} NOT NULL DEFAULT 1, HasPicture {3} NULL, HasBiography {4} NULL, TotalItems INT NULL DEFAULT 0, IsNew INT NULL, PictureSettings {5} NULL, CONSTRAINT FK_tblArtists_tblCountries FOREIGN KEY(Country_ID) REFERENCES tblCountries(Country_ID) )",
                        IdentityColumn, "NTEXT", "TINYINT", "TINYINT", "TINYINT", "NTEXT", FIELD_MAX_LENGTH );
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblArtists ( Artist_ID {0} PRIMARY KEY, Country_ID INT  NULL, ArtistName NVARCHAR(255)  NULL, ArtistSortorder NVARCHAR(255)  NULL, ArtistPicturePath NVARCHAR({6})  NULL, Biography {1}  NULL, Formed INT  NULL, Disbanded INT  NULL, FormedDate NVARCHAR(4)  NULL, DisbandedDate NVARCHAR(4)  NULL, ArtistURL NVARCHAR(255)  NULL, BornName NVARCHAR(128)  NULL, IsArtist {2} NOT NULL DEFAULT 1, HasPicture {3} NULL, HasBiography {4} NULL, TotalItems INT NULL DEFAULT 0, IsNew INT NULL, PictureSettings {5} NULL, CONSTRAINT FK_tblArtists_tblCountries FOREIGN KEY(Country_ID) REFERENCES tblCountries(Country_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TEXT", "TINYINT UNSIGNED", "TINYINT UNSIGNED", "TINYINT UNSIGNED", "TEXT", FIELD_MAX_LENGTH);
                default:
                    return "";
            }
        }

        /// <summary>
        /// {3} is used twice, so AlbumPicturePath and AlbumPath both get FIELD_MAX_LENGTH.
        /// AlbumName is the only required text column. Releasetype and ItemType use the 0..255 TINYINT range in
        /// both dialects.
        /// </summary>
        public string GetCreateTblAlbums()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    // {2} gives AddedDate a DateTime type in both dialects, and {4} gives
                    // PictureSettings NTEXT, or TEXT on MySQL. Album_ID is the target of foreign
                    // keys in tblDetail, tblAlbumReview, tblAlbumRating and
                    // tblAlbumCollections_x_Albums, so this table is created before them.
                    return string.Format(@"CREATE TABLE tblAlbums ( Album_ID {0} PRIMARY KEY, AlbumName NVARCHAR(128)  NOT NULL, AlbumSortorder NVARCHAR(128)  NULL, AlbumSubtitle NVARCHAR(128)  NULL, AlbumArtist NVARCHAR(255)  NULL, AlbumPicturePath NVARCHAR({3})  NULL, AlbumLabel NVARCHAR(64)  NULL, TotalItems INT  NULL, TotalLength INT  NULL, TotalSize INT  NULL, Releasetype {1} NULL, ReleaseYear INT NULL, PartOfSeries NVARCHAR(64)  NULL, TotalCDs INT NULL, ArtistSortOrder NVARCHAR(255) NULL, AlbumPath NVARCHAR({3}) NULL, AddedDate {2} NULL, AlbumVersion NVARCHAR(255) NULL,RecYear INT NULL, IsVA INT NULL,IsNew INT NULL, PictureSettings {4} NULL, ItemType {1} NULL )",
                        IdentityColumn, "TINYINT", "DateTime", FIELD_MAX_LENGTH, "NTEXT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblAlbums ( Album_ID {0} PRIMARY KEY, AlbumName NVARCHAR(128)  NOT NULL, AlbumSortorder NVARCHAR(128)  NULL, AlbumSubtitle NVARCHAR(128)  NULL, AlbumArtist NVARCHAR(255)  NULL, AlbumPicturePath NVARCHAR({3})  NULL, AlbumLabel NVARCHAR(64)  NULL, TotalItems INT  NULL, TotalLength INT  NULL, TotalSize INT  NULL, Releasetype {1} NULL, ReleaseYear INT NULL, PartOfSeries NVARCHAR(64)  NULL, TotalCDs INT NULL, ArtistSortOrder NVARCHAR(255) NULL, AlbumPath NVARCHAR({3}) NULL, AddedDate {2} NULL, AlbumVersion NVARCHAR(255) NULL,RecYear INT NULL, IsVA INT NULL,IsNew INT NULL, PictureSettings {4} NULL, ItemType {1} NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED", "DateTime", FIELD_MAX_LENGTH, "TEXT");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Relates artists to artists. Artist_ID and RelatedArtist_ID both reference tblArtists
        /// without cascade, and RelationType is a TINYINT code, unsigned 0..255 on MySQL.
        /// </summary>
        public string GetCreateTblArtistRelations()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblArtistRelations ( ArtistRelation_ID {0} PRIMARY KEY, Artist_ID INT  NULL, RelatedArtist_ID INT  NULL, RelationType {1} NULL, CONSTRAINT FK_tblArtistRelations_tblArtists FOREIGN KEY(Artist_ID) REFERENCES tblArtists(Artist_ID), CONSTRAINT FK_tblArtistRelations_tblArtists1 FOREIGN KEY(RelatedArtist_ID) REFERENCES tblArtists(Artist_ID) )",
                        IdentityColumn, "TINYINT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblArtistRelations ( ArtistRelation_ID {0} PRIMARY KEY, Artist_ID INT  NULL, RelatedArtist_ID INT  NULL, RelationType {1} NULL, CONSTRAINT FK_tblArtistRelations_tblArtists FOREIGN KEY(Artist_ID) REFERENCES tblArtists(Artist_ID), CONSTRAINT FK_tblArtistRelations_tblArtists1 FOREIGN KEY(RelatedArtist_ID) REFERENCES tblArtists(Artist_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED");
                default:
                    return "";
            }
        }

        /// <summary>
        /// One row per track, with sixteen placeholders filled in argument order. {1} is songoffset
        /// INT, {2} to {9} are the TINYINT columns from tags through Quality, {10} is AddedDate,
        /// {11} LastPlayed, {12} haslyrics, {13} ModifiedDate, {14} LastModified, and {15} is
        /// FIELD_MAX_LENGTH for path. Both branches must keep sixteen arguments in this order.
        /// Album_ID references tblAlbums, so that table must be created first.
        /// </summary>
        public string GetCreateTblDetail()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return
                        string.Format(
                            @"CREATE TABLE tblDetail ( Detail_ID {0} PRIMARY KEY, Album_ID INT  NULL, Parent_Detail_ID INT  NULL DEFAULT NULL, songoffset {1} NULL, path NVARCHAR({15})  NULL, filename NVARCHAR(255)  NULL, artist NVARCHAR(255)  NULL, title NVARCHAR(128)  NULL, subtitle NVARCHAR(128)  NULL, album NVARCHAR(128)  NULL, remix NVARCHAR(128)  NULL, recyear SMALLINT  NULL, songlength INT  NULL, filesize INT  NULL, bpm INT NULL, genre NVARCHAR(255)  NULL, tags {2} NULL, current_track INT  NULL, total_tracks INT  NULL, current_cd INT  NULL, total_cds INT  NULL, vbr_cbr {3} NULL, bitrate SMALLINT  NULL, frequency INT  NULL, tempo NVARCHAR(64)  NULL, mood NVARCHAR(64)  NULL, preference NVARCHAR(64)  NULL, situation NVARCHAR(64)  NULL, artistsortorder NVARCHAR(128)  NULL, titlesortorder NVARCHAR(128)  NULL, albumsortorder NVARCHAR(128)  NULL, ItemType {4} NULL, comment NVARCHAR(255)  NULL, composer NVARCHAR(128)  NULL, copyright NVARCHAR(64)  NULL, encoded_by NVARCHAR(64)  NULL, media NVARCHAR(64)  NULL, produced NVARCHAR(64)  NULL, publisher NVARCHAR(64)  NULL, relyear SMALLINT  NULL, software_settings NVARCHAR(64)  NULL, lyricist NVARCHAR(64)  NULL, AlbumSubtitle NVARCHAR(128)  NULL, lang NVARCHAR(64)  NULL, org_artist NVARCHAR(64)  NULL, org_title NVARCHAR(64)  NULL, org_lyricist NVARCHAR(64)  NULL, orgyear SMALLINT  NULL, pics {5} NULL, band_orch NVARCHAR(64)  NULL, conductor NVARCHAR(64)  NULL, mixmaster {6} NULL, HasMultipleComments {7} NULL, releasetype {8} NULL, Quality {9} NULL, PartOfSeries NVARCHAR(64)  NULL, AlbumArtist NVARCHAR(128)  NULL, grouping NVARCHAR(255)  NULL, catalog_id NVARCHAR(64)  NULL, AddedDate {10} NULL, isrc NVARCHAR(12)  NULL, PlayCounter INT NULL, LastPlayed {11} NULL, TotalArtists INT NULL DEFAULT 0, FileOwner NVARCHAR(64) NULL, Obscure INT NULL, AlbumArtistSortOrder NVARCHAR(128) NULL, track_gain float NULL, album_gain float NULL, custom1 NVARCHAR(255) NULL, custom2 NVARCHAR(255) NULL, custom3 NVARCHAR(255) NULL, custom4 NVARCHAR(255) NULL, custom5 NVARCHAR(255) NULL, custom6 NVARCHAR(255) NULL, custom7 NVARCHAR(255) NULL, custom8 NVARCHAR(255) NULL, custom9 NVARCHAR(255) NULL, custom10 NVARCHAR(255) NULL, haslyrics {12} NULL, tkey NVARCHAR(24) NULL, isdirty INT NULL, ModifiedDate {13} NULL, AlbumVersion NVARCHAR(255) NULL, LastModified {14} NULL, ParentCurrentTrack INT NULL, rely_mmdd NVARCHAR(5) NULL, recy_mmdd NVARCHAR(5) NULL, orgy_mmdd NVARCHAR(5) NULL, bps INT NULL, cdsubtitle NVARCHAR(128) NULL, temperature float NULL, CONSTRAINT FK_tblDetail_tblAlbums FOREIGN KEY(Album_ID) REFERENCES tblAlbums(Album_ID) )",
                            IdentityColumn, "INT",
                            "TINYINT", "TINYINT", "TINYINT", "TINYINT", "TINYINT", "TINYINT", "TINYINT", "TINYINT",
                            "DateTime", "DateTime", "TINYINT", "DateTime", "DateTime", FIELD_MAX_LENGTH);

                // MySQL uses TINYINT UNSIGNED at positions 2 to 9 and 12, keeps DateTime at 10,
                // 11, 13 and 14, and passes the same 512 for path.
                case DatabaseTypes.MySQL:
                    return
                        string.Format(
                            @"CREATE TABLE tblDetail ( Detail_ID {0} PRIMARY KEY, Album_ID INT  NULL, Parent_Detail_ID INT  NULL DEFAULT NULL, songoffset {1} NULL, path NVARCHAR({15})  NULL, filename NVARCHAR(255)  NULL, artist NVARCHAR(255)  NULL, title NVARCHAR(128)  NULL, subtitle NVARCHAR(128)  NULL, album NVARCHAR(128)  NULL, remix NVARCHAR(128)  NULL, recyear SMALLINT  NULL, songlength INT  NULL, filesize INT  NULL, bpm INT NULL, genre NVARCHAR(255)  NULL, tags {2} NULL, current_track INT  NULL, total_tracks INT  NULL, current_cd INT  NULL, total_cds INT  NULL, vbr_cbr {3} NULL, bitrate SMALLINT  NULL, frequency INT  NULL, tempo NVARCHAR(64)  NULL, mood NVARCHAR(64)  NULL, preference NVARCHAR(64)  NULL, situation NVARCHAR(64)  NULL, artistsortorder NVARCHAR(128)  NULL, titlesortorder NVARCHAR(128)  NULL, albumsortorder NVARCHAR(128)  NULL, ItemType {4} NULL, comment NVARCHAR(255)  NULL, composer NVARCHAR(128)  NULL, copyright NVARCHAR(64)  NULL, encoded_by NVARCHAR(64)  NULL, media NVARCHAR(64)  NULL, produced NVARCHAR(64)  NULL, publisher NVARCHAR(64)  NULL, relyear SMALLINT  NULL, software_settings NVARCHAR(64)  NULL, lyricist NVARCHAR(64)  NULL, AlbumSubtitle NVARCHAR(128)  NULL, lang NVARCHAR(64)  NULL, org_artist NVARCHAR(64)  NULL, org_title NVARCHAR(64)  NULL, org_lyricist NVARCHAR(64)  NULL, orgyear SMALLINT  NULL, pics {5} NULL, band_orch NVARCHAR(64)  NULL, conductor NVARCHAR(64)  NULL, mixmaster {6} NULL, HasMultipleComments {7} NULL, releasetype {8} NULL, Quality {9} NULL, PartOfSeries NVARCHAR(64)  NULL, AlbumArtist NVARCHAR(128)  NULL, grouping NVARCHAR(255)  NULL, catalog_id NVARCHAR(64)  NULL, AddedDate {10} NULL, isrc NVARCHAR(12)  NULL, PlayCounter INT NULL, LastPlayed {11} NULL, TotalArtists INT NULL DEFAULT 0, FileOwner NVARCHAR(64) NULL, Obscure INT NULL, AlbumArtistSortOrder NVARCHAR(128) NULL, track_gain float NULL, album_gain float NULL, custom1 NVARCHAR(255) NULL, custom2 NVARCHAR(255) NULL, custom3 NVARCHAR(255) NULL, custom4 NVARCHAR(255) NULL, custom5 NVARCHAR(255) NULL, custom6 NVARCHAR(255) NULL, custom7 NVARCHAR(255) NULL, custom8 NVARCHAR(255) NULL, custom9 NVARCHAR(255) NULL, custom10 NVARCHAR(255) NULL, haslyrics {12} NULL, tkey NVARCHAR(24) NULL, isdirty INT NULL, ModifiedDate {13} NULL, AlbumVersion NVARCHAR(255) NULL, LastModified {14} NULL, ParentCurrentTrack INT NULL, rely_mmdd NVARCHAR(5) NULL, recy_mmdd NVARCHAR(5) NULL, orgy_mmdd NVARCHAR(5) NULL, bps INT NULL, cdsubtitle NVARCHAR(128) NULL, temperature float NULL, CONSTRAINT FK_tblDetail_tblAlbums FOREIGN KEY(Album_ID) REFERENCES tblAlbums(Album_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                            "INT AUTO_INCREMENT NOT NULL", "INT",
                            "TINYINT UNSIGNED", "TINYINT UNSIGNED", "TINYINT UNSIGNED", "TINYINT UNSIGNED", "TINYINT UNSIGNED",
                            "TINYINT UNSIGNED", "TINYINT UNSIGNED", "TINYINT UNSIGNED", "DateTime",
                            "DateTime", "TINYINT UNSIGNED", "DateTime", "DateTime", FIELD_MAX_LENGTH);
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Comments per track. Detail_ID is NOT NULL and cascades from tblDetail, so deleting a
        /// track removes its comments.
        /// </summary>
        public string GetCreateTblComments()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblComments ( Comment_ID {0} PRIMARY KEY, Detail_ID INT  NOT NULL, CommentName NVARCHAR(128)  NULL, CommentContent {1}  NULL, CONSTRAINT FK_tblComments_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                            IdentityColumn, "NTEXT");

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblComments ( Comment_ID {0} PRIMARY KEY, Detail_ID INT  NOT NULL, CommentName NVARCHAR(128)  NULL, CommentContent {1}  NULL, CONSTRAINT FK_tblComments_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TEXT");
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Lyrics per track, with the same cascading, required Detail_ID as tblComments; nothing
        /// limits a track to a single lyrics row.
        /// </summary>
        public string GetCreateTblLyrics()
        {

            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblLyrics ( Lyrics_ID {0} PRIMARY KEY, Detail_ID INT  NOT NULL, lyrics {1} NULL, CONSTRAINT FK_tblDetail_tblLyrics FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE )", IdentityColumn, "NTEXT");

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblLyrics ( Lyrics_ID {0} PRIMARY KEY, Detail_ID INT  NOT NULL, lyrics {1} NULL, CONSTRAINT FK_tblDetail_tblLyrics FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TEXT");
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Play history: each row references both a track and a user, and deleting either cascades
        /// to the history, so tblDetail and tblUser must exist first.
        /// </summary>
        public string GetCreateTblHistory()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return
                        string.Format(
                            @"CREATE TABLE tblHistory ( History_ID {0} PRIMARY KEY, Detail_ID INT  NOT NULL, PlayedDate {1} NULL, User_ID INT NOT NULL, CONSTRAINT FK_tblHistory_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblHistory_tblUser FOREIGN KEY(User_ID) REFERENCES tblUser(User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                            IdentityColumn, "DateTime");
                case DatabaseTypes.MySQL:
                    return
                        string.Format(
                            @"CREATE TABLE tblHistory ( History_ID {0} PRIMARY KEY, Detail_ID INT  NOT NULL, PlayedDate {1} NULL, User_ID INT NOT NULL, CONSTRAINT FK_tblHistory_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblHistory_tblUser FOREIGN KEY(User_ID) REFERENCES tblUser(User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                            "INT AUTO_INCREMENT NOT NULL", "DateTime");
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Playlist entries with a required Order_ID on every row. Both foreign keys cascade, so
        /// removing a track or a playlist removes its entries, and tblPlaylists and tblDetail must
        /// be created first.
        /// </summary>
        public string GetCreateTblEntries()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblEntries ( Entry_ID {0} PRIMARY KEY, Playlist_ID INT  NOT NULL, Detail_ID INT  NOT NULL, Order_ID INT  NOT NULL, Manual INT NULL, Added DateTime NULL, CONSTRAINT FK_tblEntries_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblEntries_tblPlaylists FOREIGN KEY(Playlist_ID) REFERENCES tblPlaylists(Playlist_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                            IdentityColumn);

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblEntries ( Entry_ID {0} PRIMARY KEY, Playlist_ID INT  NOT NULL, Detail_ID INT  NOT NULL, Order_ID INT  NOT NULL, Manual INT NULL, Added DateTime NULL, CONSTRAINT FK_tblEntries_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblEntries_tblPlaylists FOREIGN KEY(Playlist_ID) REFERENCES tblPlaylists(Playlist_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                
                    default:
                    return "";
            }

        }

        /// <summary>
        /// Categories are kept per user. Category_parent_ID is NOT NULL but is not a foreign key,
        /// and Category_icon is a TINYINT code. The User_ID reference has no cascade clause.
        /// </summary>
        public string GetCreateTblCategories()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblCategories ( Category_ID {0} PRIMARY KEY, Category_parent_ID INT  NOT NULL, Category_name NVARCHAR(255)  NULL, Category_icon {1} NULL, User_ID INT NOT NULL, CONSTRAINT FK_tblCategories_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) )",
                        IdentityColumn, "TINYINT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblCategories ( Category_ID {0} PRIMARY KEY, Category_parent_ID INT  NOT NULL, Category_name NVARCHAR(255)  NULL, Category_icon {1} NULL, User_ID INT NOT NULL, CONSTRAINT FK_tblCategories_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Many-to-many link between categories and tracks; both references cascade, so deleting
        /// either side clears its link rows.
        /// </summary>
        public string GetCreateTblCategory_x_Detail()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblCategory_x_Detail ( CategoryXDetailPK {0} PRIMARY KEY, Category_ID INT NOT NULL, Detail_ID INT  NOT NULL, CONSTRAINT FK_tblCategories_x_Detail_tblCategories FOREIGN KEY(Category_ID) REFERENCES tblCategories(Category_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblCategories_x_Detail_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblCategory_x_Detail ( CategoryXDetailPK {0} PRIMARY KEY, Category_ID INT NOT NULL, Detail_ID INT  NOT NULL, CONSTRAINT FK_tblCategories_x_Detail_tblCategories FOREIGN KEY(Category_ID) REFERENCES tblCategories(Category_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblCategories_x_Detail_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Link between labels and tracks. Label_ID may be NULL, leaving a row tied only to its
        /// track, while Detail_ID is required. Both references cascade.
        /// </summary>
        public string GetCreateTblLabels_x_Detail()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblLabels_x_Detail ( LabelXDetailPK {0} PRIMARY KEY, Label_ID INT NULL, Detail_ID INT  NOT NULL, CONSTRAINT FK_tblLabels_x_Detail_tblLabels FOREIGN KEY(Label_ID) REFERENCES tblLabels(Label_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblLabels_x_Detail_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblLabels_x_Detail ( LabelXDetailPK {0} PRIMARY KEY, Label_ID INT NULL, Detail_ID INT  NOT NULL, CONSTRAINT FK_tblLabels_x_Detail_tblLabels FOREIGN KEY(Label_ID) REFERENCES tblLabels(Label_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblLabels_x_Detail_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Link between genres and tracks. It references tblGenres, not tblGenreStyles. Genre_ID
        /// may be NULL, and both references cascade.
        /// </summary>
        public string GetCreateTblGenre_x_Detail()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblGenre_x_Detail ( GenreXDetailPK {0} PRIMARY KEY, Genre_ID INT NULL, Detail_ID INT  NOT NULL, CONSTRAINT FK_tblGenre_x_Detail_tblGenre FOREIGN KEY(Genre_ID) REFERENCES tblGenres(Genre_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblGenre_x_Detail_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblGenre_x_Detail ( GenreXDetailPK {0} PRIMARY KEY, Genre_ID INT NULL, Detail_ID INT  NOT NULL, CONSTRAINT FK_tblGenre_x_Detail_tblGenre FOREIGN KEY(Genre_ID) REFERENCES tblGenres(Genre_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblGenre_x_Detail_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Credits an artist on a track with an ArtistFunction and a required OrderNumber. The link
        /// row also stores the artist text and sort order, so a row with a NULL Artist_ID can still
        /// hold the name. The table created is named tblArtist_x_Detail.
        /// </summary>
        public string GetCreateTblArtists_x_Detail()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblArtist_x_Detail ( ArtistXDetailPK {0} PRIMARY KEY, Artist_ID INT NULL, Detail_ID INT  NOT NULL, artist NVARCHAR(255) NULL, ArtistFunction NVARCHAR(64) NULL, OrderNumber INT  NOT NULL, ArtistSortOrder NVARCHAR(255) NULL, CONSTRAINT FK_tblArtist_x_Detail_tblArtists FOREIGN KEY(Artist_ID) REFERENCES tblArtists(Artist_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblArtist_x_Detail_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblArtist_x_Detail ( ArtistXDetailPK {0} PRIMARY KEY, Artist_ID INT NULL, Detail_ID INT  NOT NULL, artist NVARCHAR(255) NULL, ArtistFunction NVARCHAR(64) NULL, OrderNumber INT  NOT NULL, ArtistSortOrder NVARCHAR(255) NULL, CONSTRAINT FK_tblArtist_x_Detail_tblArtists FOREIGN KEY(Artist_ID) REFERENCES tblArtists(Artist_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblArtist_x_Detail_tblDetail FOREIGN KEY(Detail_ID) REFERENCES tblDetail(Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// At most one review per album: Album_ID is both the primary key and a cascading reference
        /// to tblAlbums. There is therefore no identity column, and IdentityColumn is not used.
        /// </summary>
        public string GetCreateAlbumReviewTable()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblAlbumReview ( Album_ID INT NOT NULL PRIMARY KEY, AlbumReview {0} NULL, CONSTRAINT FK_tblAlbums_tblAlbumReview FOREIGN KEY(Album_ID) REFERENCES tblAlbums(Album_ID) ON DELETE CASCADE ON UPDATE CASCADE )", "NTEXT");                                        

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblAlbumReview ( Album_ID INT NOT NULL PRIMARY KEY, AlbumReview {0} NULL, CONSTRAINT FK_tblAlbums_tblAlbumReview FOREIGN KEY(Album_ID) REFERENCES tblAlbums(Album_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8", "TEXT");                                      
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Holds the schema version string, at most eight characters; GetDeleteVersionSQL and
        /// GetInsertVersionSQL are used to rewrite it.
        /// </summary>
        public string GetCreateTblVersion()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblVersion ( ID {0} PRIMARY KEY, version NVARCHAR(8)  NULL )", IdentityColumn);
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblVersion ( ID {0} PRIMARY KEY, version NVARCHAR(8)  NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8", "INT AUTO_INCREMENT NOT NULL");
                default:
                    return "";
            }
        }
        
        /// <summary>
        /// Creates a table named tmp with a key and one nullable date column. MySQL spells the type
        /// DATETIME and the others DateTime; SQL type names are case-insensitive, so both mean the
        /// same.
        /// </summary>
        public string GetCreateTemp()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tmp(   id {0} PRIMARY KEY,   dfield {1} NULL )", IdentityColumn, "DateTime");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tmp(   id {0} PRIMARY KEY,   dfield {1} NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8", "INT AUTO_INCREMENT NOT NULL", "DATETIME");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Folder tree for tblSmps rows, with the same shape as the playlist and web radio folder
        /// tables. The runs of spaces inside the SQL text make no difference to the engines.
        /// </summary>
        public string GetCreateTblSmpFolders()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return
                        string.Format(
                            @"CREATE TABLE tblSmpFolders (  folder_id {0} PRIMARY KEY,   folder_name NVARCHAR(128) NOT NULL,   folder_parent_id INT NULL,   User_ID INT NOT NULL,   CONSTRAINT FK_tblSmpFolders_tblUser   FOREIGN KEY (User_ID) REFERENCES   tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                            IdentityColumn);
                case DatabaseTypes.MySQL:
                    return
                        string.Format(
                            @"CREATE TABLE tblSmpFolders (  folder_id {0} PRIMARY KEY,   folder_name NVARCHAR(128) NOT NULL,   folder_parent_id INT NULL,   User_ID INT NOT NULL,   CONSTRAINT FK_tblSmpFolders_tblUser   FOREIGN KEY (User_ID) REFERENCES   tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                            "INT AUTO_INCREMENT NOT NULL");

                default:
                    return "";
            }
        }

        /// <summary>
        /// Definition is NOT NULL text (NTEXT, or TEXT on MySQL), so every row must carry one.
        /// Deleting a folder cascades to its rows; deleting a user does not.
        /// </summary>
        public string GetCreateTblSmps()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return
                        string.Format(
                            @"CREATE TABLE tblSmps ( SMP_ID {0} PRIMARY KEY, Name NVARCHAR(128)  NULL, Comment NVARCHAR(255)  NULL, Definition {1} NOT NULL, folder_id INT NULL, User_ID INT NOT NULL, Shared INT  NULL, CONSTRAINT FK_tblSmps_tblSpmFolders FOREIGN KEY (folder_id) REFERENCES tblSmpFolders (folder_id) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblSmps_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) )",
                            IdentityColumn, "NTEXT");
                case DatabaseTypes.MySQL:
                    return
                        string.Format(
                            @"CREATE TABLE tblSmps ( SMP_ID {0} PRIMARY KEY, Name NVARCHAR(128)  NULL, Comment NVARCHAR(255)  NULL, Definition {1} NOT NULL, folder_id INT NULL, User_ID INT NOT NULL, Shared INT  NULL, CONSTRAINT FK_tblSmps_tblSpmFolders FOREIGN KEY (folder_id) REFERENCES tblSmpFolders (folder_id) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblSmps_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                            "INT AUTO_INCREMENT NOT NULL", "TEXT");
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Per-user artist ratings. No unique constraint covers the artist and user pair, so the
        /// same pair can appear twice. Rating is a TINYINT: 0..255 on SQL Server and, as unsigned,
        /// on MySQL; SQLite does not enforce a range.
        /// </summary>
        public string GetCreateTblArtistRating()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblArtistRating ( ArtistRating_ID {0} PRIMARY KEY, Artist_ID INT NOT NULL, User_ID INT NOT NULL, Rating {1} NULL, isfavourite INT NULL, CONSTRAINT FK_tblARTR_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblARTR_tblArtist FOREIGN KEY (Artist_ID) REFERENCES tblArtists (Artist_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn, "TINYINT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblArtistRating ( ArtistRating_ID {0} PRIMARY KEY, Artist_ID INT NOT NULL, User_ID INT NOT NULL, Rating {1} NULL, isfavourite INT NULL, CONSTRAINT FK_tblARTR_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblARTR_tblArtist FOREIGN KEY (Artist_ID) REFERENCES tblArtists (Artist_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED");
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Same layout as tblArtistRating, for albums; both the user and the album references
        /// cascade.
        /// </summary>
        public string GetCreateTblAlbumRating()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblAlbumRating ( AlbumRating_ID {0} PRIMARY KEY, Album_ID INT NOT NULL, User_ID INT NOT NULL, Rating {1} NULL, isfavourite INT NULL, CONSTRAINT FK_tblALBR_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblALBR_tblAlbums FOREIGN KEY (Album_ID) REFERENCES tblAlbums (Album_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn, "TINYINT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblAlbumRating ( AlbumRating_ID {0} PRIMARY KEY, Album_ID INT NOT NULL, User_ID INT NOT NULL, Rating {1} NULL, isfavourite INT NULL, CONSTRAINT FK_tblALBR_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblALBR_tblAlbums FOREIGN KEY (Album_ID) REFERENCES tblAlbums (Album_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED");
                    
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Per-track ratings with an extra isdirty column; rows cascade from both tblUser and
        /// tblDetail.
        /// </summary>
        public string GetCreateTblRating()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblRating ( Rating_ID {0} PRIMARY KEY, Detail_ID INT NOT NULL, User_ID INT NOT NULL, Rating {1} NULL, isfavourite INT NULL, isdirty INT NULL, CONSTRAINT FK_tblRating_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblRating_tblDetail FOREIGN KEY (Detail_ID) REFERENCES tblDetail (Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn, "TINYINT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblRating ( Rating_ID {0} PRIMARY KEY, Detail_ID INT NOT NULL, User_ID INT NOT NULL, Rating {1} NULL, isfavourite INT NULL, isdirty INT NULL, CONSTRAINT FK_tblRating_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblRating_tblDetail FOREIGN KEY (Detail_ID) REFERENCES tblDetail (Detail_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "TINYINT UNSIGNED");
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Folder tree for podcasts, with the same shape as the other folder tables; the user
        /// reference cascades.
        /// </summary>
        public string GetCreateTblPodcastFolders()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:       
                case DatabaseTypes.SQLServerCompact:       
                    return string.Format(@"CREATE TABLE tblPodcastFolders (  folder_id {0} PRIMARY KEY,   folder_name NVARCHAR(128) NOT NULL,   folder_parent_id INT NULL,   User_ID INT NOT NULL,   CONSTRAINT FK_tblPodcFolders_tblUser   FOREIGN KEY (User_ID) REFERENCES   tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblPodcastFolders (  folder_id {0} PRIMARY KEY,   folder_name NVARCHAR(128) NOT NULL,   folder_parent_id INT NULL,   User_ID INT NOT NULL,   CONSTRAINT FK_tblPodcFolders_tblUser   FOREIGN KEY (User_ID) REFERENCES   tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");

                default:
                    return "";
            }
        }

        /// <summary>
        /// Podcast feeds. URL is required, PodcastImage is binary (IMAGE, or LONGBLOB on MySQL),
        /// and Created and LastScan are DateTime. Deleting a folder cascades to its feeds; deleting
        /// a user does not.
        /// </summary>
        public string GetCreateTblPodcast()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:       
                case DatabaseTypes.SQLServerCompact:       
                    return string.Format(@"CREATE TABLE tblPodcast ( Podcast_ID {0} PRIMARY KEY, Name NVARCHAR(128)  NULL, Comment NVARCHAR(255)  NULL, URL NVARCHAR(255) NOT NULL, PodcastImage {1} NULL, Created {2} NULL, LastScan {3} NULL, folder_id INT NULL, User_ID INT NOT NULL, Shared INT  NULL, CONSTRAINT FK_tblPodc_tblPodcastFolders FOREIGN KEY (folder_id) REFERENCES tblPodcastFolders (folder_id) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblPodc_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) )",
                        IdentityColumn, "IMAGE", "DateTime", "DateTime");

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblPodcast ( Podcast_ID {0} PRIMARY KEY, Name NVARCHAR(128)  NULL, Comment NVARCHAR(255)  NULL, URL NVARCHAR(255) NOT NULL, PodcastImage {1} NULL, Created {2} NULL, LastScan {3} NULL, folder_id INT NULL, User_ID INT NOT NULL, Shared INT  NULL, CONSTRAINT FK_tblPodc_tblPodcastFolders FOREIGN KEY (folder_id) REFERENCES tblPodcastFolders (folder_id) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblPodc_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "LONGBLOB", "DateTime", "DateTime");
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Episodes of a podcast; deleting the podcast cascades to them. Detail_ID is optional, and
        /// its reference to tblDetail has no cascade clause, so the engine's default delete action
        /// applies there.
        /// </summary>
        public string GetCreateTblPodcastItems()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblPodcastItem ( PodcastItem_ID {0} PRIMARY KEY, Description NVARCHAR(255)  NULL, Title NVARCHAR(255)  NULL, Created {1} NULL, Duration NVARCHAR(32) NULL, URL NVARCHAR(255) NOT NULL, Podcast_ID INT NOT NULL, Detail_ID INT NULL, CONSTRAINT FK_tblPci_tblPodcast FOREIGN KEY (Podcast_ID) REFERENCES tblPodcast (Podcast_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblPci_tblDetail FOREIGN KEY (Detail_ID) REFERENCES tblDetail (Detail_ID) )",
                        IdentityColumn, "DateTime");

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblPodcastItem ( PodcastItem_ID {0} PRIMARY KEY, Description NVARCHAR(255)  NULL, Title NVARCHAR(255)  NULL, Created {1} NULL, Duration NVARCHAR(32) NULL, URL NVARCHAR(255) NOT NULL, Podcast_ID INT NOT NULL, Detail_ID INT NULL, CONSTRAINT FK_tblPci_tblPodcast FOREIGN KEY (Podcast_ID) REFERENCES tblPodcast (Podcast_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblPci_tblDetail FOREIGN KEY (Detail_ID) REFERENCES tblDetail (Detail_ID) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "DateTime");
                        
                default:
                    return "";
            }
        }

        /// <summary>
        /// Per-user service entries. Both branches pass " INT " for Service_ID; the surrounding
        /// spaces only add whitespace to the statement. Deleting a user cascades to these rows.
        /// </summary>
        public string GetCreateTblServices()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblServices ( Services_ID {0} PRIMARY KEY, Service_ID {1} NOT NULL, UserLogin NVARCHAR(255) NULL, UserPassword NVARCHAR(255) NULL, UserEmail NVARCHAR(255) NULL, InUse INT NOT NULL, ExtraOption INT NULL, User_ID INT NOT NULL, ServiceOptions {2} NULL, CONSTRAINT FK_tblSvc_tblDetail FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn, " INT ", "NTEXT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblServices ( Services_ID {0} PRIMARY KEY, Service_ID {1} NOT NULL, UserLogin NVARCHAR(255) NULL, UserPassword NVARCHAR(255) NULL, UserEmail NVARCHAR(255) NULL, InUse INT NOT NULL, ExtraOption INT NULL, User_ID INT NOT NULL, ServiceOptions {2} NULL, CONSTRAINT FK_tblSvc_tblDetail FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL ", " INT ", "TEXT");
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Templates per user. The foreign key has no CONSTRAINT name, so the engine generates one;
        /// deleting the user cascades.
        /// </summary>
        public string GetCreateTblTemplates()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblTemplates ( Template_ID {0} PRIMARY KEY, User_ID INT NOT NULL, Serial NVARCHAR(255) NULL, TemplateType NVARCHAR(128) NULL, Description NVARCHAR(255) NULL, TemplateData {1} NULL, FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn, "NTEXT");
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblTemplates ( Template_ID {0} PRIMARY KEY, User_ID INT NOT NULL, Serial NVARCHAR(255) NULL, TemplateType NVARCHAR(128) NULL, Description NVARCHAR(255) NULL, TemplateData {1} NULL, FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL ", "TEXT");
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Generic ID store: each row pairs a required IDType and ReferenceID with a required text
        /// ID. None of the columns is a foreign key.
        /// </summary>
        public string GetCreateTblID()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblID ( Master_ID {0} PRIMARY KEY, IDType INT NOT NULL, ID {1} NOT NULL, ReferenceID INT NOT NULL )", IdentityColumn, "NTEXT");

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblID ( Master_ID {0} PRIMARY KEY, IDType INT NOT NULL, ID {1} NOT NULL, ReferenceID INT NOT NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8", "INT AUTO_INCREMENT NOT NULL ", "TEXT");
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Texts per user, keyed by TextType and TextIndex, which are required but not unique. The
        /// unnamed user reference cascades.
        /// </summary>
        public string GetCreateTblUserTexts()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblUserTexts ( Text_ID {0} PRIMARY KEY, User_ID INT NOT NULL, TextType INT NOT NULL, TextIndex INT NOT NULL, TextContent NVARCHAR(255) NULL, FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);
                                    
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblUserTexts ( Text_ID {0} PRIMARY KEY, User_ID INT NOT NULL, TextType INT NOT NULL, TextIndex INT NOT NULL, TextContent NVARCHAR(255) NULL, FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL ");
                                    
                default:
                    return "";
            }
        }

        /// <summary>
        /// Aliases mapped to users, created as tblUserMap. Alias is nullable and not unique, and
        /// the user reference cascades.
        /// </summary>
        public string GetCreateTblUserMappings()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblUserMap ( UserMap_ID {0} PRIMARY KEY, Alias NVARCHAR(255) NULL, User_ID INT NOT NULL, CONSTRAINT FK_tblUM_tblDetail FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblUserMap ( UserMap_ID {0} PRIMARY KEY, Alias NVARCHAR(255) NULL, User_ID INT NOT NULL, CONSTRAINT FK_tblUM_tblDetail FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Favourite paths per user. Path is required NTEXT or TEXT rather than
        /// NVARCHAR(FIELD_MAX_LENGTH), so it has no 512-character cap.
        /// </summary>
        public string GetCreateTblFavPaths()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblFavPaths ( FavPath_ID {0} PRIMARY KEY, User_ID INT NOT NULL, Path {1} NOT NULL, isfilepath INT NULL, CONSTRAINT FK_tblFavPath_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn, "NTEXT");
                
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblFavPaths ( FavPath_ID {0} PRIMARY KEY, User_ID INT NOT NULL, Path {1} NOT NULL, isfilepath INT NULL, CONSTRAINT FK_tblFavPath_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL ", "TEXT");
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Staging table with no foreign keys: Detail_ID is a plain INT, and ApplyChange declares
        /// no nullability, so the engine default applies. BulkData is IMAGE, or LONGBLOB on MySQL,
        /// and path is capped at FIELD_MAX_LENGTH.
        /// </summary>
        public string GetCreateTblBulk()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:       
                case DatabaseTypes.SQLServerCompact:       
                    return string.Format(@"CREATE TABLE tblBulk ( Bulk_ID {0} PRIMARY KEY, path NVARCHAR({1})  NULL, filename NVARCHAR(255) NULL, BulkData {2}  NULL, Detail_ID INT NULL, ApplyChange INT ) ", IdentityColumn, FIELD_MAX_LENGTH, "IMAGE");

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblBulk ( Bulk_ID {0} PRIMARY KEY, path NVARCHAR({1})  NULL, filename NVARCHAR(255) NULL, BulkData {2}  NULL, Detail_ID INT NULL, ApplyChange INT )  ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", FIELD_MAX_LENGTH, "LONGBLOB");                                        
                
                    default:
                    return "";
            }
        }

        /// <summary>
        /// Builds the version insert, with the version text passed through QuotedStr. tblVersion
        /// has no unique constraint, so run GetDeleteVersionSQL first if the table should hold a
        /// single row. Unlike the other statements, this one ends in a semicolon and ignores
        /// DatabaseType.
        /// </summary>
        public string GetInsertVersionSQL(string version)
        {
            return string.Format("INSERT INTO tblVersion (version) Values ({0});", _databaseHelpers.QuotedStr(version));
        }

        /// <summary>
        /// Folder paths with an AutoSync flag; Path is limited to FIELD_MAX_LENGTH (512) characters
        /// and may be NULL.
        /// </summary>
        public string GetCreateTblAddPaths()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblAddPaths ( AddPath_ID {0} PRIMARY KEY, Path NVARCHAR({1})  NULL, AutoSync INT NULL )", IdentityColumn, FIELD_MAX_LENGTH);

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblAddPaths ( AddPath_ID {0} PRIMARY KEY, Path NVARCHAR({1})  NULL, AutoSync INT NULL ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", FIELD_MAX_LENGTH);                                        

                default:
                    return "";
            }
        }

        /// <summary>
        /// Per-user blacklist of tracks. Both the user and the track references cascade, and
        /// RelatedDetail_Id is an INT that no constraint checks.
        /// </summary>
        public string GetCreateTblBlacklist()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblBlacklist ( Blacklist_ID {0} PRIMARY KEY, User_ID INT NOT NULL, Detail_ID INT NOT NULL, RelatedDetail_Id INT NULL, CONSTRAINT FK_tblBlacklist_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblBlacklist_DetailId FOREIGN KEY (Detail_id) REFERENCES tblDetail (Detail_id) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);
                 
                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblBlacklist ( Blacklist_ID {0} PRIMARY KEY, User_ID INT NOT NULL, Detail_ID INT NOT NULL, RelatedDetail_Id INT NULL, CONSTRAINT FK_tblBlacklist_tblUser FOREIGN KEY (User_ID) REFERENCES tblUser (User_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblBlacklist_DetailId FOREIGN KEY (Detail_id) REFERENCES tblDetail (Detail_id) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Empties tblVersion so that a following GetInsertVersionSQL leaves exactly one row; the
        /// text is the same for every DatabaseType.
        /// </summary>
        public string GetDeleteVersionSQL()
        {
            return string.Format(@"DELETE FROM tblVersion");
        }

        /// <summary>
        /// Returns the same text for every dialect: no key, no identity column and, on MySQL, no
        /// ENGINE/CHARSET suffix, so MySQL's server defaults apply there.
        /// </summary>
        public string GetCreateTblTexts()
        {
            return String.Format(@"CREATE TABLE tblTexts (TextKey nvarchar(64), value nvarchar(255))");
        }

        /// <summary>
        /// Switches on activeType, but IdentityColumn still reads DatabaseType. For example,
        /// activeType SQLServer with DatabaseType SQLite gives a key of "INTEGER NOT NULL". The
        /// parameterless overload below passes DatabaseType, which keeps the two in step.
        /// </summary>
        public string GetCreateTblAlbumCollections(DatabaseTypes activeType)
        {
            switch (activeType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblAlbumCollections ( AlbumCollection_ID {0} PRIMARY KEY, CollectionName NVARCHAR({1}) )", IdentityColumn, "255");

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblAlbumCollections ( AlbumCollection_ID {0} PRIMARY KEY, CollectionName NVARCHAR({1}) ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL", "255");
                        
                default:
                    return "";
            }
        }

        /// <summary>
        /// Link between album collections and albums. Both references cascade, so
        /// tblAlbumCollections and tblAlbums must exist first. The same activeType and DatabaseType
        /// split as in GetCreateTblAlbumCollections applies to the key.
        /// </summary>
        public string GetCreateTblAlbumCollections_x_Albums(DatabaseTypes activeType)
        {
            switch (activeType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format(@"CREATE TABLE tblAlbumCollections_x_Albums ( AlbCXAlbumPK {0} PRIMARY KEY, Album_ID INT NOT NULL, AlbumCollection_ID INT NOT NULL, CONSTRAINT FK_tblAlbC_x_album_albc FOREIGN KEY(AlbumCollection_ID) REFERENCES tblAlbumCollections(AlbumCollection_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblAlbC_x_album_albums FOREIGN KEY(Album_ID) REFERENCES tblAlbums(Album_ID) ON DELETE CASCADE ON UPDATE CASCADE )",
                        IdentityColumn);

                case DatabaseTypes.MySQL:
                    return string.Format(@"CREATE TABLE tblAlbumCollections_x_Albums ( AlbCXAlbumPK {0} PRIMARY KEY, Album_ID INT NOT NULL, AlbumCollection_ID INT NOT NULL, CONSTRAINT FK_tblAlbC_x_album_albc FOREIGN KEY(AlbumCollection_ID) REFERENCES tblAlbumCollections(AlbumCollection_ID) ON DELETE CASCADE ON UPDATE CASCADE, CONSTRAINT FK_tblAlbC_x_album_albums FOREIGN KEY(Album_ID) REFERENCES tblAlbums(Album_ID) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=INNODB DEFAULT CHARSET = utf8",
                        "INT AUTO_INCREMENT NOT NULL");
                
                default:
                    return "";
            }                
        }

        /// <summary>
        /// Only MySQL gets a statement: a backtick-quoted ALTER TABLE that adds an index on
        /// AlbumArtist. The other dialects get an empty string, the same as an unknown type, so an
        /// empty result means there is nothing to run.
        /// </summary>
        public string GetAddTblAlbums_AlbumArtistIndex(DatabaseTypes activeType)
        {
            switch(activeType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return "";

                case DatabaseTypes.MySQL:
                    return "ALTER TABLE `tblalbums` ADD INDEX `AlbumArtist` (`AlbumArtist`); ";
                
                default:
                    return "";
            }                            
        }
            /// <summary>
            /// These three overloads forward DatabaseType as activeType, so the dialect they switch
            /// on and the one IdentityColumn reads always agree.
            /// </summary>
            public string GetCreateTblAlbumCollections() => GetCreateTblAlbumCollections(DatabaseType);

        public string GetCreateTblAlbumCollections_x_Albums() => GetCreateTblAlbumCollections_x_Albums(DatabaseType);

        public string GetAddTblAlbums_AlbumArtistIndex() => GetAddTblAlbums_AlbumArtistIndex(DatabaseType);

        /// <summary>
        /// The artists credited on an album, in OrderNumber order; Command is the separator text
        /// that precedes the artist (see MultipleAlbumArtistHolder). Key name as in 016 TableSchema.
        /// </summary>
        public string GetCreateTblArtists_x_album()
        {
            // The shared branch takes its key from IdentityColumn. The MySQL branch writes its key
            // column inline and appends MYSQL_TABLEPROPERTIES, whose leading space separates it
            // from the closing parenthesis. Unlike tblArtist_x_Detail, neither Artist_ID nor
            // Album_ID is declared as a foreign key here.
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format("CREATE TABLE tblArtists_x_album ( ArtistXAlbumPK {0} PRIMARY KEY, Artist_ID INT NOT NULL, Album_ID INT NOT NULL, Command NVARCHAR(64) NULL, OrderNumber INT NULL )", IdentityColumn);
                case DatabaseTypes.MySQL:
                    return "CREATE TABLE tblArtists_x_album ( ArtistXAlbumPK INT AUTO_INCREMENT NOT NULL PRIMARY KEY, Artist_ID INT NOT NULL, Album_ID INT NOT NULL, Command NVARCHAR(64) NULL, OrderNumber INT NULL )" + MYSQL_TABLEPROPERTIES;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Volumes form a tree: a row with a NULL parent_id is a collection, the others are volumes
        /// in it. path is the volume's root folder.
        /// </summary>
        public string GetCreateTblVolumes()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    // parent_id is not a foreign key, so nothing stops it from naming a missing
                    // row. The path length comes from FIELD_MAX_LENGTH (512).
                    return string.Format("CREATE TABLE tblVolumes ( collection_id {0} PRIMARY KEY, name NVARCHAR(255) NULL, parent_id INT NULL, path NVARCHAR({1}) NULL )", IdentityColumn, FIELD_MAX_LENGTH);
                case DatabaseTypes.MySQL:
                    // MySQL formats the same text with the AUTO_INCREMENT key, then appends
                    // MYSQL_TABLEPROPERTIES after the formatted result.
                    return string.Format("CREATE TABLE tblVolumes ( collection_id {0} PRIMARY KEY, name NVARCHAR(255) NULL, parent_id INT NULL, path NVARCHAR({1}) NULL )", "INT AUTO_INCREMENT NOT NULL", FIELD_MAX_LENGTH) + MYSQL_TABLEPROPERTIES;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Links volumes to tracks through detail_id and volume_id without foreign keys or
        /// cascades, so removing a track or a volume leaves its rows here for the caller to clear.
        /// </summary>
        public string GetCreateTblVolume_x_detail()
        {
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format("CREATE TABLE tblVolume_x_detail ( CollVol_ID {0} PRIMARY KEY, detail_id INT NOT NULL, volume_id INT NOT NULL )", IdentityColumn);
                case DatabaseTypes.MySQL:
                    return "CREATE TABLE tblVolume_x_detail ( CollVol_ID INT AUTO_INCREMENT NOT NULL PRIMARY KEY, detail_id INT NOT NULL, volume_id INT NOT NULL )" + MYSQL_TABLEPROPERTIES;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Database-wide key/value settings.
        /// </summary>
        public string GetCreateTblSettings()
        {
            // setting_key is nullable and not unique, so repeated keys are accepted. value is
            // NTEXT, or TEXT on MySQL, so it has no length cap.
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return "CREATE TABLE tblSettings ( setting_key NVARCHAR(255) NULL, value NTEXT NULL )";
                case DatabaseTypes.MySQL:
                    return "CREATE TABLE tblSettings ( setting_key NVARCHAR(255) NULL, value TEXT NULL )" + MYSQL_TABLEPROPERTIES;
                default:
                    return "";
            }
        }

        /// <summary>
        /// One row per change to an entity (SyncJournalHelper); readers page through it by ID.
        /// </summary>
        public string GetCreateTblSyncJournal()
        {
            // EntityType, EntityId, ChangeType and ChangedAtUtc are all NOT NULL, so every insert
            // must supply them; Origin may be NULL. The increasing identity key records the order
            // in which rows were added.
            switch (DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                case DatabaseTypes.SQLite:
                case DatabaseTypes.SQLServerCompact:
                    return string.Format("CREATE TABLE tblSyncJournal ( ID {0} PRIMARY KEY, EntityType NVARCHAR(64) NOT NULL, EntityId INT NOT NULL, ChangeType NVARCHAR(64) NOT NULL, ChangedAtUtc DATETIME NOT NULL, Origin NVARCHAR(64) NULL )", IdentityColumn);
                case DatabaseTypes.MySQL:
                    return "CREATE TABLE tblSyncJournal ( ID INT AUTO_INCREMENT NOT NULL PRIMARY KEY, EntityType NVARCHAR(64) NOT NULL, EntityId INT NOT NULL, ChangeType NVARCHAR(64) NOT NULL, ChangedAtUtc DATETIME NOT NULL, Origin NVARCHAR(64) NULL )" + MYSQL_TABLEPROPERTIES;
                default:
                    return "";
            }
        }
    }
}
