/*
 * Splits a remix suffix out of each track title in an album's track list and edits the track
 * entries in place. A Custom-mode StringToTag parser matches every title against one fixed
 * pattern. Matched tracks get a new title, remix and title sort order.
 */
using Helium.App.Infrastructure.Bootstrapper;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;
using System;
using static Helium.FilenameToTag.ParseMode;

namespace Helium.App.DataSources;

public class HeliumDownloadPluginHelper : IPluginHelpers
{
    public void ExtractRemix(PluginAlbumInformation albumInformation)
    {
        var WordReplacerCapitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
        var filenameToTagSettingsService = ServiceLocator.Instance.Resolve<Helium.FilenameToTag.IFilenameToTagSettingsService>();
        // A title such as "Song (Club Mix)" fits this shape, with "Song" in the title slot and
        // "Club Mix" in the remix slot.
        var filenamePattern = "{{title}} ({{remix}})";

        try
        {
            var stringToTag = new Helium.FilenameToTag.StringToTag(filenameToTagSettingsService, WordReplacerCapitalizer, Custom);
            foreach (PluginTrackInformation pluginTrackInformation in albumInformation.TrackList)
            {
                var title = pluginTrackInformation.Title;
                var resultSet = stringToTag.GetResultSet(filenamePattern, title, true, true);
                // Titles with no match, or a null result, keep their original values.
                if (resultSet != null && resultSet.Match)
                {
                    pluginTrackInformation.Title = resultSet.Title;
                    pluginTrackInformation.Remix = resultSet.Remix;

                    // The sort order is rebuilt from the stripped title, so it no longer includes
                    // the remix part.
                    var titleSortOrder = Helium.App.Helpers.SortOrderHelper.GetSortOrder(resultSet.Title);
                    pluginTrackInformation.TitleSortOrder = titleSortOrder;
                }
            }
        }
        catch (Exception error)
        {
            // An exception ends the loop: tracks already edited stay changed, and later tracks are
            // skipped.
            ServiceLocator.Instance.Log.Warning("Error in ExtractRemix: " + error.Message);
        }
    }
}
