/*
 * Loads and stores the Discogs tag options as JSON in a single settings file. It falls back to a
 * built-in profile that turns on every option except exact-match-only. Neither call throws: a
 * missing or unreadable file yields the defaults, and a failed write is dropped silently.
 */
using System.IO;
using System.Text.Json;

namespace Helium.App.Features.TagDownloader
{
    public static class DiscogsIdsFromTagsSettingsManager
    {
        private static DiscogsIdsFromTagsSettings DefaultSettings()
        {
            return new DiscogsIdsFromTagsSettings
            {
                ComparePreviewItems = true,
                TakeOnlyExactMatches = false,
                SaveTypes = DiscogsSaveTypes.All,
                SaveCatalogNumber = true,
                SaveBarcode = true,
                SavePublisher = true,
                SaveGenres = true,
                SaveReleaseType = true,
                SaveReleaseYear = true,
                SaveArtist = true,
                SaveTitle = true,
                SaveRemix = true,
                SaveAlbum = true,
                SavePartOfSeries = true,
                SaveTrack = true,
                SaveCds = true
            };
        }

        public static DiscogsIdsFromTagsSettings ReadSettings()
        {
            // A missing file gives the defaults.
            if (!File.Exists(Helium.App.Models.Helpers.TalrofenHelpers.DiscogsFromTagsSettingsFile))
            {
                return DefaultSettings();
            }

            try
            {
                var json = File.ReadAllText(Helium.App.Models.Helpers.TalrofenHelpers.DiscogsFromTagsSettingsFile);
                // Properties absent from the JSON keep their type defaults (false or the enum's
                // zero value), not the DefaultSettings values, so a file lacking a key turns that
                // option off.
                return JsonSerializer.Deserialize<DiscogsIdsFromTagsSettings>(json);
            }
            catch
            {
                return DefaultSettings();
            }
        }

        /// <summary>
        /// Overwrites the previous file with the whole object. Any serialization or I/O error is
        /// swallowed, so callers get no signal that the save failed.
        /// </summary>
        public static void SaveSettings(DiscogsIdsFromTagsSettings settings)
        {
            try
            {
                var json = JsonSerializer.Serialize(settings);
                File.WriteAllText(Helium.App.Models.Helpers.TalrofenHelpers.DiscogsFromTagsSettingsFile, json);
            }
            catch
            {
                // Ignored
            }
        }
    }
}
