/*
 * INSERT templates for tblPlaylists, each with a MySQL variant that backtick-quotes the System
 * column. The {n} placeholders are filled by composite formatting, and Name has no quotes around
 * it in the templates.
 */
namespace Helium.Dal.Core.Sql;

public class PlaylistSqlConstants
{
	public const string SQL_CREATE_PLAYLIST = @"INSERT INTO tblPlaylists (Name, System, User_Id, folder_id, Shared, created) VALUES ({0}, 0, {1}, {2}, {3}, {4})";
	public const string SQL_CREATE_PLAYLIST_MYSQL = @"INSERT INTO tblPlaylists (Name, `System`, User_Id, folder_id, Shared, created) VALUES ({0}, 0, {1}, {2}, {3}, {4})";
	/// <summary>
	/// The play queue row is fixed as 'Now Playing' with System 1, against 0 for ordinary
	/// playlists.
	/// </summary>
	public const string SQL_CREATE_PLAYQUEUE = @"INSERT INTO tblPlaylists (Name, System, User_Id) VALUES ('Now Playing', 1, {0})";
	public const string SQL_CREATE_PLAYQUEUE_MYSQL = @"INSERT INTO tblPlaylists (Name, `System`, User_Id) VALUES ('Now Playing', 1, {0})";
}
