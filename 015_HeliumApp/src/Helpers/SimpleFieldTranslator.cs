/*
 * Turns each value of the data layer's SimpleSearchField enum into a display label by looking up a
 * key in TranslationHelper. The one extension method is a pure switch from enum value to key, and
 * each key is requested with StringCasing.Normal. Nothing is cached or shared, so calls need no
 * set order and may be repeated freely.
 */
using Helium.Dal.Core.Types;

namespace Helium.App.Helpers;

/// <summary>
/// Static class so that TranslateField can be an extension method, called as field.TranslateField()
/// on any SimpleSearchField value.
/// </summary>
public static class SimpleFieldTranslator
{
    /// <summary>
    /// Translates a simple search field enum to its resource string.
    /// </summary>
    public static string TranslateField(this SimpleSearchField field)
    {
        // Most arms use the enum member's own name as the lookup key, but OriginalArtist,
        // OriginalTitle, OriginalLyricist and OriginalYear use the shorter keys "OrgArtist",
        // "OrgTitle", "OrgLyricist" and "OrgYear". Renaming a member or a key therefore needs the
        // matching side checked by hand; the compiler will not catch a mismatch. For example,
        // SimpleSearchField.OriginalYear becomes GetString("OrgYear", StringCasing.Normal), while
        // SimpleSearchField.Bpm becomes GetString("Bpm", StringCasing.Normal). Any value without
        // its own arm falls to the discard arm and yields string.Empty rather than throwing. That
        // includes an enum member with no case here or an integer cast to the enum outside its
        // defined members. Such a field then shows a blank label, so adding a member to
        // SimpleSearchField also means adding an arm and a resource key here.
        return field switch
        {
            SimpleSearchField.Path => TranslationHelper.GetString("Path", StringCasing.Normal),
            SimpleSearchField.Filename => TranslationHelper.GetString("Filename", StringCasing.Normal),
            SimpleSearchField.Artist => TranslationHelper.GetString("Artist", StringCasing.Normal),
            SimpleSearchField.Title => TranslationHelper.GetString("Title", StringCasing.Normal),
            SimpleSearchField.Subtitle => TranslationHelper.GetString("Subtitle", StringCasing.Normal),
            SimpleSearchField.Album => TranslationHelper.GetString("Album", StringCasing.Normal),
            SimpleSearchField.Remix => TranslationHelper.GetString("Remix", StringCasing.Normal),
            SimpleSearchField.RecYear => TranslationHelper.GetString("RecYear", StringCasing.Normal),
            SimpleSearchField.Bpm => TranslationHelper.GetString("Bpm", StringCasing.Normal),
            SimpleSearchField.Genre => TranslationHelper.GetString("Genre", StringCasing.Normal),
            SimpleSearchField.Tempo => TranslationHelper.GetString("Tempo", StringCasing.Normal),
            SimpleSearchField.Preference => TranslationHelper.GetString("Preference", StringCasing.Normal),
            SimpleSearchField.Mood => TranslationHelper.GetString("Mood", StringCasing.Normal),
            SimpleSearchField.Situation => TranslationHelper.GetString("Situation", StringCasing.Normal),
            SimpleSearchField.ArtistSortOrder => TranslationHelper.GetString("ArtistSortOrder", StringCasing.Normal),
            SimpleSearchField.TitleSortOrder => TranslationHelper.GetString("TitleSortOrder", StringCasing.Normal),
            SimpleSearchField.AlbumSortOrder => TranslationHelper.GetString("AlbumSortOrder", StringCasing.Normal),
            SimpleSearchField.Comment => TranslationHelper.GetString("Comment", StringCasing.Normal),
            SimpleSearchField.Composer => TranslationHelper.GetString("Composer", StringCasing.Normal),
            SimpleSearchField.Copyright => TranslationHelper.GetString("Copyright", StringCasing.Normal),
            SimpleSearchField.EncodedBy => TranslationHelper.GetString("EncodedBy", StringCasing.Normal),
            SimpleSearchField.Media => TranslationHelper.GetString("Media", StringCasing.Normal),
            SimpleSearchField.Produced => TranslationHelper.GetString("Produced", StringCasing.Normal),
            SimpleSearchField.Publisher => TranslationHelper.GetString("Publisher", StringCasing.Normal),
            SimpleSearchField.RelYear => TranslationHelper.GetString("RelYear", StringCasing.Normal),
            SimpleSearchField.SoftwareSettings => TranslationHelper.GetString("SoftwareSettings", StringCasing.Normal),
            SimpleSearchField.Lyricist => TranslationHelper.GetString("Lyricist", StringCasing.Normal),
            SimpleSearchField.AlbumSubtitle => TranslationHelper.GetString("AlbumSubtitle", StringCasing.Normal),
            SimpleSearchField.Language => TranslationHelper.GetString("Language", StringCasing.Normal),
            SimpleSearchField.OriginalArtist => TranslationHelper.GetString("OrgArtist", StringCasing.Normal),
            SimpleSearchField.OriginalTitle => TranslationHelper.GetString("OrgTitle", StringCasing.Normal),
            SimpleSearchField.OriginalLyricist => TranslationHelper.GetString("OrgLyricist", StringCasing.Normal),
            SimpleSearchField.OriginalYear => TranslationHelper.GetString("OrgYear", StringCasing.Normal),
            SimpleSearchField.BandOrchestra => TranslationHelper.GetString("BandOrchestra", StringCasing.Normal),
            SimpleSearchField.Conductor => TranslationHelper.GetString("Conductor", StringCasing.Normal),
            SimpleSearchField.PartOfSeries => TranslationHelper.GetString("PartOfSeries", StringCasing.Normal),
            SimpleSearchField.AlbumArtist => TranslationHelper.GetString("AlbumArtist", StringCasing.Normal),
            SimpleSearchField.Grouping => TranslationHelper.GetString("Grouping", StringCasing.Normal),
            SimpleSearchField.Isrc => TranslationHelper.GetString("Isrc", StringCasing.Normal),
            SimpleSearchField.FileOwner => TranslationHelper.GetString("FileOwner", StringCasing.Normal),
            SimpleSearchField.AlbumArtistSortOrder => TranslationHelper.GetString("AlbumArtistSortOrder", StringCasing.Normal),
            SimpleSearchField.Custom1 => TranslationHelper.GetString("Custom1", StringCasing.Normal),
            SimpleSearchField.Custom2 => TranslationHelper.GetString("Custom2", StringCasing.Normal),
            SimpleSearchField.Custom3 => TranslationHelper.GetString("Custom3", StringCasing.Normal),
            SimpleSearchField.Custom4 => TranslationHelper.GetString("Custom4", StringCasing.Normal),
            SimpleSearchField.Custom5 => TranslationHelper.GetString("Custom5", StringCasing.Normal),
            SimpleSearchField.Custom6 => TranslationHelper.GetString("Custom6", StringCasing.Normal),
            SimpleSearchField.Custom7 => TranslationHelper.GetString("Custom7", StringCasing.Normal),
            SimpleSearchField.Custom8 => TranslationHelper.GetString("Custom8", StringCasing.Normal),
            SimpleSearchField.Custom9 => TranslationHelper.GetString("Custom9", StringCasing.Normal),
            SimpleSearchField.Custom10 => TranslationHelper.GetString("Custom10", StringCasing.Normal),
            SimpleSearchField.Key => TranslationHelper.GetString("Key", StringCasing.Normal),
            SimpleSearchField.AlbumVersion => TranslationHelper.GetString("AlbumVersion", StringCasing.Normal),
            _ => string.Empty
        };
    }
}
