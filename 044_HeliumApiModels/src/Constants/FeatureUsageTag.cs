/*
 * Lists tag strings for recording feature usage, in the string form that
 * IExceptionLess.CreateFeatureUsage takes. Because they are const, each value is copied into
 * calling code at compile time, so changing one means rebuilding that code.
 */
namespace Helium.Api.Models.Constants;

public class FeatureUsageTag
{
    public const string FAVOURITE = "Favourite";
    public const string ALBUM = "Album";
    public const string ARTIST = "Artist";
    public const string TRACK = "Track";
    public const string PLAYLIST = "Playlist";
    public const string PLAY_QUEUE = "PlayQueue";
    public const string CACHE = "Cache";
    public const string VERSION = "Version";
    public const string PLAYER = "Player";
    public const string RATING = "Rating";
    public const string SEARCH = "Search";
    public const string LIBRARY = "Library";
    public const string USER = "User";
    public const string SETTINGS = "Settings";
}
