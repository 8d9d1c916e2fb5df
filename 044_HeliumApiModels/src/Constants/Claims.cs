/*
 * Names permission claims as static strings whose values repeat their field names. The three
 * FEATURE_ claims cover managing users, changing the library, and editing tags and album
 * collections. The VIEW_ claims cover browsing areas from releases to statistics.
 */
namespace Helium.Api.Models.Constants;

public class Claims
{
    public static string FEATURE_MANAGE_USERS = "FEATURE_MANAGE_USERS";
    public static string FEATURE_ADD_UPDATE_LIBRARY = "FEATURE_ADD_UPDATE_LIBRARY";
    public static string FEATURE_EDIT_TAGS_AND_ALBUM_COLLECTIONS = "FEATURE_EDIT_TAGS_AND_ALBUM_COLLECTIONS";
    public static string VIEW_RELEASES = "VIEW_RELEASES";
    public static string VIEW_ARTISTS = "VIEW_ARTISTS";
    public static string VIEW_LABELS = "VIEW_LABELS";
    public static string VIEW_TRACKS = "VIEW_TRACKS";
    public static string VIEW_PLAYLISTS = "VIEW_PLAYLISTS";
    public static string VIEW_GENRES = "VIEW_GENRES";
    public static string VIEW_YEARS = "VIEW_YEARS";
    public static string VIEW_STATISTICS = "VIEW_STATISTICS";
}
