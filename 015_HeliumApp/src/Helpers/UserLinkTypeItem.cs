/*
 * Pairs a stored integer link type with a label for display, casting the integer to
 * TrackListLinkTypes and looking up a fixed translation key for each listed member.
 */
using Helium.App.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.Helpers;

public class UserLinkTypeItem
{
    /// <summary>
    /// Kept as a raw integer; a value matching none of the listed members gives an empty display
    /// name.
    /// </summary>
    public int LinkType { get; set; }

    public string DisplayName
    {
        get
        {
            // Recomputed on every read. Keys mostly match member names, but Release uses the
            // ReleaseDetails key.
            return (TrackListLinkTypes)LinkType switch
            {
                TrackListLinkTypes.Artist => TranslationHelper.GetString("Artist", StringCasing.Normal),
                TrackListLinkTypes.Genre => TranslationHelper.GetString("Genre", StringCasing.Normal),
                TrackListLinkTypes.Label => TranslationHelper.GetString("Label", StringCasing.Normal),
                TrackListLinkTypes.None => TranslationHelper.GetString("None", StringCasing.Normal),
                TrackListLinkTypes.TrackDetails => TranslationHelper.GetString("TrackDetails", StringCasing.Normal),
                TrackListLinkTypes.Release => TranslationHelper.GetString("ReleaseDetails", StringCasing.Normal),
                _ => string.Empty
            };
        }
    }
}
