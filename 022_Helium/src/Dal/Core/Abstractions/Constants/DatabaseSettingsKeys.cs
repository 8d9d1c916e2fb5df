/*
 * String keys for settings kept in the database, held as constants so every caller uses one
 * spelling. Being const, each value is copied into referencing assemblies at compile time, so
 * changing a value means rebuilding them.
 */
namespace Helium.Dal.Core.Abstractions.Constants;

public static class DatabaseSettingsKeys
{
    /// <summary>
    /// The stored string differs from the constant's name here and on the next line, so always look
    /// the key up through the constant.
    /// </summary>
    public const string SETTING_EXTRACT_ARTIST_COMMANDS = "EA_COMMMANDS";
    public const string SETTING_EXTRACT_ARTISTS_EXCLUDES = "EA_EXCLUDES";
    public const string SETTING_AUTO_SPLIT_ALBUM_ARTISTS = "AUTO_SPLIT_ALBUM_ARTISTS";
    public const string AUTO_CALCULATE_BPM = "AUTO_CALCULATE_BPM";
    public const string AUTO_CALCULATE_TEMPERATURE = "AUTO_CALCULATE_TEMPERATURE";
    public const string AUTO_CALCULATE_KEY = "AUTO_CALCULATE_KEY";
    public const string AUTO_DOWNLOAD_ARTIST_INFO = "AUTO_DOWNLOAD_ARTIST_INFO";
    public const string AUTO_DOWNLOAD_LYRICS = "AUTO_DOWNLOAD_LYRICS";
    public const string SIMPLE_SEARCH_FIELDS = "SIMPLE_SEARCH_FIELDS";
    public const string AUTO_AUDIO_ANALYSIS = "AUTO_AUDIO_ANALYSIS";
}
