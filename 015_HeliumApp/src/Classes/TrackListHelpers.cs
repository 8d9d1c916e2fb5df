/*
 * Static helpers behind the track grid's bulk edit commands. They copy, number, swap, clear,
 * capitalize and find-and-replace cell values across tracks, split titles into title, artist,
 * remix or subtitle parts, and hand tracks to the filename-to-tag and online tag download dialogs.
 * Every helper reads and writes track properties by name through ObjectHelpers, so a grid column's
 * unique name doubles as a property name. The exceptions are handled in explicit switch cases, for
 * example Label stored as Publisher and Popularity as Obscure. Any track a helper changes gets
 * Edited set to true, which is how later code knows which tracks were modified.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Helium.App.Dialogs;
using Helium.App.Features;
using Helium.App.Features.FilenameToTag;
using Helium.App.Features.CDRipperDownload;
using Helium.App.Features.TagDownloader;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Types;
using Helium.Core.Utils.Extensions;
using Helium.FilenameToTag;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Helium.App.Models.Helpers;
using System.Collections.ObjectModel;
using Helium.App.Classes.BassHelpers;
using Helium.Abstractions.Models;

namespace Helium.App.Classes;

/// <summary>
/// Callers pass the grid, the track collection or a selected row and column. No state is kept
/// between calls apart from services fetched from ServiceLocator.
/// </summary>
public static class TrackListHelpers
{
    /// <summary>
    /// Decides whether a grid column accepts direct cell editing. Computed or file-derived columns
    /// such as Bitrate, Length, FileSize, Path and the UserColumn entries return false, while tag
    /// text and number columns return true.
    /// </summary>
    public static bool CanEdit(string columnName)
    {
        // Label is matched as a literal string rather than through nameof. The other helpers map
        // it to the Publisher property before reading or writing.
        return columnName switch
        {
            nameof(HeliumTrack.Quality) => false,
            nameof(HeliumTrack.Bitrate) => false,
            nameof(HeliumTrack.BitsPerSample) => false,
            nameof(HeliumTrack.Pics) => false,
            nameof(HeliumTrack.Path) => false,
            nameof(HeliumTrack.Index) => false,
            nameof(HeliumTrack.Comment) => true,
            nameof(HeliumTrack.OrgYear) => true,
            nameof(HeliumTrack.RelYear) => true,
            nameof(HeliumTrack.RecYear) => true,
            nameof(HeliumTrack.Custom1) => true,
            nameof(HeliumTrack.Custom2) => true,
            nameof(HeliumTrack.Custom3) => true,
            nameof(HeliumTrack.Custom4) => true,
            nameof(HeliumTrack.Custom5) => true,
            nameof(HeliumTrack.Custom6) => true,
            nameof(HeliumTrack.Custom7) => true,
            nameof(HeliumTrack.Custom8) => true,
            nameof(HeliumTrack.Custom9) => true,
            nameof(HeliumTrack.CatalogNumber) => true,
            nameof(HeliumTrack.Mood) => true,
            nameof(HeliumTrack.Isrc) => true,
            nameof(HeliumTrack.Owner) => true,
            nameof(HeliumTrack.Media) => true,
            "Label" => true,
            nameof(HeliumTrack.Tempo) => true,
            nameof(HeliumTrack.HasLyrics) => false,
            nameof(HeliumTrack.Title) => true,
            nameof(HeliumTrack.Genre) => true,
            nameof(HeliumTrack.Album) => true,
            nameof(HeliumTrack.Remix) => true,
            nameof(HeliumTrack.Copyright) => true,
            nameof(HeliumTrack.Conductor) => true,
            nameof(HeliumTrack.CurrentCd) => true,
            nameof(HeliumTrack.Situation) => true,
            nameof(HeliumTrack.Produced) => true,
            nameof(HeliumTrack.Composer) => true,
            nameof(HeliumTrack.BandOrch) => true,
            nameof(HeliumTrack.Grouping) => true,
            nameof(HeliumTrack.TotalCds) => true,
            nameof(HeliumTrack.Frequency) => false,
            nameof(HeliumTrack.AddedDate) => false,
            nameof(HeliumTrack.AlbumGain) => false,
            nameof(HeliumTrack.TrackGain) => false,
            nameof(HeliumTrack.Favourite) => false,
            nameof(HeliumTrack.Lyricist) => true,
            nameof(HeliumTrack.FileSize) => false,
            nameof(HeliumTrack.FileType) => false,
            nameof(HeliumTrack.Filename) => false,
            nameof(HeliumTrack.FullCd) => false,
            nameof(HeliumTrack.Length) => false,
            nameof(HeliumTrack.Language) => true,
            nameof(HeliumTrack.UserColumn1) => false,
            nameof(HeliumTrack.UserColumn2) => false,
            nameof(HeliumTrack.UserColumn3) => false,
            nameof(HeliumTrack.UserColumn4) => false,
            nameof(HeliumTrack.UserColumn5) => false,
            nameof(HeliumTrack.UserColumn6) => false,
            nameof(HeliumTrack.UserColumn7) => false,
            nameof(HeliumTrack.UserColumn8) => false,
            nameof(HeliumTrack.UserColumn9) => false,
            nameof(HeliumTrack.PlayCounter) => false,
            nameof(HeliumTrack.Custom10) => true,
            nameof(HeliumTrack.Subtitle) => true,
            nameof(HeliumTrack.UserColumn10) => false,
            nameof(HeliumTrack.Rating) => true,
            nameof(HeliumTrack.Artist) => true,
            nameof(HeliumTrack.TotalTracks) => true,
            nameof(HeliumTrack.ReleaseType) => true,
            nameof(HeliumTrack.Temperature) => true,
            nameof(HeliumTrack.LastPlayed) => false,
            nameof(HeliumTrack.AlbumArtist) => true,
            nameof(HeliumTrack.PartOfSeries) => true,
            nameof(HeliumTrack.AlbumVersion) => true,
            nameof(HeliumTrack.CurrentTrack) => true,
            nameof(HeliumTrack.Preference) => true,
            nameof(HeliumTrack.InitialKey) => true,
            nameof(HeliumTrack.Popularity) => true,
            nameof(HeliumTrack.Bpm) => true,
            _ => LogUnknownColumn(columnName)
        };
    }

    /// <summary>
    /// Fallback for column names missing from the CanEdit switch. It logs a warning so an unmapped
    /// new column shows up in the log, and returns false so that column stays read-only.
    /// </summary>
    private static bool LogUnknownColumn(string columnName)
    {
        ServiceLocator.Instance.Log.Warning("Unknown column: " + columnName);
        return false;
    }

    /// <summary>
    /// Detaches the keyboard or mouse binding wired to a command from the grid. Commands are
    /// compared by reference, and a null command is ignored.
    /// </summary>
    public static void RemoveInputBinding(ICommand command, RadGridView gridView)
    {
        if (command == null) { return; }

        // The match is found first and removed after the loop, because removing from InputBindings
        // while enumerating it would invalidate the enumerator.
        InputBinding bindingToRemove = null;
        foreach (InputBinding binding in gridView.InputBindings)
        {
            if (binding.Command == command)
            {
                bindingToRemove = binding;
                // Only the first binding for the command is removed. A second binding with the
                // same command stays attached.
                break;
            }
        }
        if (bindingToRemove != null)
        {
            gridView.InputBindings.Remove(bindingToRemove);
        }
    }

    /// <summary>
    /// True only for the four numbering columns (track and disc number or total), the columns where
    /// AutoTrack's incrementing sequence makes sense.
    /// </summary>
    public static bool CanAutoTrack(string columnName) => columnName == nameof(HeliumTrack.CurrentTrack)
                                                          || columnName == nameof(HeliumTrack.TotalTracks)
                                                          || columnName == nameof(HeliumTrack.CurrentCd)
                                                          || columnName == nameof(HeliumTrack.TotalCds);

    /// <summary>
    /// Writes one value into one track for the fill-down operations. Display columns whose data
    /// lives under another property are redirected: Artist rebuilds the Artists list with a single
    /// entry, Popularity goes to Obscure, RelYear to ReleaseYear and RecYear to RecordingYear. Any
    /// other column is set by reflection under its own name.
    /// </summary>
    private static void InternalApplyDown(string activeColumn, HeliumTrack thisTrack, object? thisValue)
    {
        switch (activeColumn)
        {
            case nameof(HeliumTrack.Artist):
                thisTrack.Artists = [new HeliumArtistDetailItem { Name = thisValue.ToString() }];
                thisTrack.Edited = true;
                return;
            case nameof(HeliumTrack.Popularity):
                // A null Popularity value is stored as 0. The year cases unbox directly, so they
                // expect a boxed int.
                thisTrack.Obscure = thisValue != null ? (int)thisValue : 0;
                thisTrack.Edited = true;
                return;
            case nameof(HeliumTrack.RelYear):
                thisTrack.ReleaseYear = (int)thisValue;
                thisTrack.Edited = true;
                return;
            case nameof(HeliumTrack.RecYear):
                thisTrack.RecordingYear = (int)thisValue;
                thisTrack.Edited = true;
                return;
            case nameof(HeliumTrack.Genre):
                thisTrack.Genre = (string)thisValue;
                // Genres is replaced with a one-element list only when the track already has one.
                // A null Genres list stays null and only Genre changes.
                if (thisTrack.Genres != null)
                {
                    thisTrack.Genres = [(string)thisValue];
                }
                thisTrack.Edited = true;
                return;
            default:
                ObjectHelpers.SetPropValue(thisTrack, activeColumn, thisValue);
                thisTrack.Edited = true;
                return;
        }
    }

    /// <summary>
    /// Fill-down. The value is taken from the track of the first selected cell, not from
    /// tracks[selectedRow], and copied in one of two ways. With several cells selected, it goes to
    /// the track of every selected cell. With one cell selected, it goes to every track from
    /// selectedRow to the end of the collection.
    /// </summary>
    public static void ApplyDown(string selectedColumn, ObservableCollection<HeliumTrack> tracks, int selectedRow,
        IList<GridViewCellInfo> selectedCells)
    {
        // Null tracks, an out-of-range row or an empty selection end the call before anything
        // changes.
        if (tracks is null) { return; }

        if (selectedRow < 0 || selectedRow >= tracks.Count) { return; }

        if (selectedCells == null || selectedCells.Count == 0) { return; }

        var sourceItem = selectedCells.First().Item as HeliumTrack;
        if (sourceItem == null) { return; }

        // The Label column's data is held in Publisher, so reads and writes both use that property
        // name.
        var activeColumn = selectedColumn == "Label"
            ? nameof(HeliumTrack.Publisher)
            : selectedColumn;
        var thisValue = ObjectHelpers.GetPropValue(sourceItem, activeColumn);

        // Set specific one-offs (Popularity, RecYear, RelYear)
        switch (activeColumn)
        {
            case nameof(HeliumTrack.Popularity):
                thisValue = sourceItem.Obscure;
                break;
            case nameof(HeliumTrack.RecYear):
                thisValue = sourceItem.RecordingYear;
                break;
            case nameof(HeliumTrack.RelYear):
                thisValue = sourceItem.ReleaseYear;
                break;
        }

        // Example: cells in rows 2, 5 and 7 selected means the first cell's value is written to
        // those three tracks only. The source track is rewritten with its own value and also
        // marked Edited.
        if (selectedCells.Count > 1)
        {
            foreach (var cell in selectedCells)
            {
                // Is a track?
                if (cell.Item is HeliumTrack thisTrack)
                {
                    InternalApplyDown(activeColumn, thisTrack, thisValue);
                }
            }
        }
        else
        {
            // Example: one cell at selectedRow 3 in a 10-track list writes rows 3 through 9,
            // including the source row itself.
            for (var f = selectedRow; f < tracks.Count; f++)
            {
                var thisTrack = tracks[f];
                InternalApplyDown(activeColumn, thisTrack, thisValue);
            }
        }
    }

    /// <summary>
    /// Copies the value in selectedRow's cell to the same column of every track in the collection,
    /// rows above the source included. It uses the same column-to-property redirects as fill-down,
    /// plus BandOrch, which is stored in BandOrchestra.
    /// </summary>
    public static void ApplyToColumn(string selectedColumn, ObservableCollection<HeliumTrack> tracks, int selectedRow)
    {
        if (tracks is null) { return; }
        if (tracks.Count == 0) { return; }
        if (selectedRow < 0 || selectedRow >= tracks.Count) { return; }

        var sourceItem = tracks[selectedRow];
        if (sourceItem == null) { return; }

        var activeColumn = selectedColumn == "Label"
            ? nameof(HeliumTrack.Publisher)
            : selectedColumn;
        object? thisValue;

        // A property name that reflection cannot read is treated the same as a null value. Both
        // stop the operation without touching any track.
        try
        {
            thisValue = ObjectHelpers.GetPropValue(sourceItem, activeColumn);
        }
        catch (Exception ex)
        {
            thisValue = null;
        }

        // Because of this check, a null source value is never copied. Clearing a whole column this
        // way is not possible.
        if (thisValue == null) { return; }

        // Set specific one-offs (Popularity, RecYear, RelYear)
        switch (activeColumn)
        {
            case nameof(HeliumTrack.Popularity):
                thisValue = sourceItem.Obscure;
                break;
            case nameof(HeliumTrack.RecYear):
                thisValue = sourceItem.RecordingYear;
                break;
            case nameof(HeliumTrack.RelYear):
                thisValue = sourceItem.ReleaseYear;
                break;
            case nameof(HeliumTrack.BandOrch):
                thisValue = sourceItem.BandOrchestra;
                break;
        }

        // Every track is rewritten, the source row included. So Edited becomes true on all tracks
        // even where the value was already equal.
        for (var f = 0; f < tracks.Count; f++)
        {
            var thisTrack = tracks[f];
            switch (activeColumn)
            {
                case nameof(HeliumTrack.Artist):
                    thisTrack.Artists =
                    [
                        new HeliumArtistDetailItem { Name = thisValue == null ? string.Empty : thisValue.ToString() }
                    ];
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.Popularity):
                    thisTrack.Obscure = thisValue != null ? (int)thisValue : 0;
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.RelYear):
                    thisTrack.ReleaseYear = (int)thisValue;
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.RecYear):
                    thisTrack.RecordingYear = (int)thisValue;
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.Genre):
                    thisTrack.Genre = (string)thisValue;
                    if (thisTrack.Genres != null)
                    {
                        thisTrack.Genres = [(string)thisValue];
                    }
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.BandOrch):
                    thisTrack.BandOrchestra = (string)thisValue;
                    thisTrack.Edited = true;
                    break;
                default:
                    ObjectHelpers.SetPropValue(thisTrack, activeColumn, thisValue);
                    thisTrack.Edited = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Numbers a counter column from the selected row downward, starting at the selected row's
    /// current value and adding one per row. Example: selectedRow 2 holding 5 in a 5-track list
    /// sets rows 2, 3 and 4 to 5, 6 and 7.
    /// </summary>
    public static void AutoTrack(string selectedColumn, ObservableCollection<HeliumTrack> tracks, int selectedRow)
    {
        // The collection is not null-checked here, unlike in the fill helpers. The only guard is
        // the row range.
        if (selectedRow < 0 || selectedRow >= tracks.Count) { return; }

        var val = ObjectHelpers.GetPropValue(tracks[selectedRow], selectedColumn);
        // A non-int value, null included, starts the sequence at 0.
        int firstNo = val is int iv ? iv : 0;
        for (var f = selectedRow; f < tracks.Count; f++)
        {
            var thisTrack = tracks[f];
            thisTrack.Edited = true;
            ObjectHelpers.SetPropValue(thisTrack, selectedColumn, firstNo);
            firstNo++;
        }
    }

    /// <summary>
    /// Asks the user for find and replace text, then applies it to the named column in the track of
    /// each selected cell. The replacement is literal or regex depending on the dialog's choice.
    /// </summary>
    public static void Replace(RadGridView gridView, string selectedColumn)
    {
        var (ok, find, replace, isRegex) = ReplaceWindow.ShowReplaceDialog();
        if (!ok) { return; }
        // Cancelling the dialog or giving empty find text changes nothing. An empty search string
        // cannot be used with string.Replace.
        if (string.IsNullOrEmpty(find)) { return; }

        foreach (var cell in gridView.SelectedCells)
        {
            // The direct cast assumes every selected cell's item is a track.
            var thisTrack = (HeliumTrack)cell.Item;
            var value = ObjectHelpers.GetPropValue(thisTrack, selectedColumn) as string;
            // Only string-valued properties are processed. Numeric columns return null from the
            // as-cast and are skipped without being marked Edited.
            if (value != null)
            {
                // In regex mode the replacement text can use group references such as $1. An
                // invalid pattern makes Regex.Replace throw out of this method.
                var replacedValue = isRegex ? Regex.Replace(value, find, replace) : value.Replace(find, replace);
                thisTrack.Edited = true;
                ObjectHelpers.SetPropValue(thisTrack, selectedColumn, replacedValue);
            }
        }
    }

    /// <summary>
    /// Swaps the values of two columns within the track of each selected cell. Both values are read
    /// before either is written, so neither is lost.
    /// </summary>
    public static void GenericSwitch(RadGridView gridView, string selectedColumn, string targetColumn)
    {
        foreach (var cell in gridView.SelectedCells)
        {
            var thisTrack = (HeliumTrack)cell.Item;
            var thisValue = ObjectHelpers.GetPropValue(thisTrack, selectedColumn);
            var targetValue = ObjectHelpers.GetPropValue(thisTrack, targetColumn);

            ObjectHelpers.SetPropValue(thisTrack, selectedColumn, targetValue);
            thisTrack.Edited = true;

            // When Genre receives the other column's value, the Genres list is reset to that
            // single string. A non-string or null value leaves Genres as it was.
            if (selectedColumn == nameof(HeliumTrack.Genre))
            {
                var genreValue = targetValue as string;
                if (genreValue != null)
                {
                    thisTrack.Genres = [genreValue];
                }
            }

            ObjectHelpers.SetPropValue(thisTrack, targetColumn, thisValue);

            // When Artist receives the value, the Artists detail list is rebuilt from its text so
            // the two stay consistent.
            if (targetColumn == nameof(HeliumTrack.Artist))
            {
                thisTrack.Artists = [new HeliumArtistDetailItem { Name = thisValue.ToString() }];
            }
        }
    }

    /// <summary>
    /// Converts a parsed artist list into the track's artist detail items. Each entry's Artist
    /// becomes Name and its Command becomes Function, in the same order. Empty Items yield an empty
    /// list.
    /// </summary>
    public static List<HeliumArtistDetailItem> FromMultipleArtists(MultipleArtists ma)
    {
        List<HeliumArtistDetailItem> artistItems = [];
        foreach (var item in ma.Items)
        {
            artistItems.Add(new HeliumArtistDetailItem { Name = item.Artist, Function = item.Command });
        }

        return artistItems;
    }

    /// <summary>
    /// Splits each selected track's Title into parts using the parse template for the chosen
    /// extraction mode. It works on Title whatever column is selected. When the main template
    /// fails, some modes retry with looser patterns.
    /// </summary>
    public static void GenericExtract(ExtractModes extractMode, RadGridView gridView, string selectedColumn)
    {
        var template = ExtractModeHelper.GetTemplate(extractMode);

        var wordReplacerCapitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
        // One parser is built per call and reused for every selected cell, using the
        // filename-to-tag settings and the shared word replacer and capitalizer.
        var stringToTag = new StringToTag(ServiceLocator.Instance.Resolve<IFilenameToTagSettingsService>(),
            wordReplacerCapitalizer, ParseMode.Normal);

        foreach (var cell in gridView.SelectedCells)
        {
            var thisTrack = (HeliumTrack)cell.Item;
            var originalTitle = ObjectHelpers.GetPropValue(thisTrack, nameof(HeliumTrack.Title)) as string;
            // Tracks without a string Title are skipped and left untouched.
            if (originalTitle == null)
            {
                continue;
            }

            var result = stringToTag.GetResultSet(template, originalTitle, true);
            // A fresh artist list per track keeps one track's parsed artists from leaking into the
            // next.
            MultipleArtists artistsList = new();

            if (result != null && result.Match)
            {
                switch (extractMode)
                {
                    case ExtractModes.Remix:
                        thisTrack.Title = result.Title;
                        thisTrack.Remix = result.Remix;
                        thisTrack.Edited = true;
                        break;
                    case ExtractModes.Subtitle:
                        thisTrack.Title = result.Title;
                        thisTrack.Subtitle = result.Subtitle;
                        thisTrack.Edited = true;
                        break;
                    case ExtractModes.RemixSubtitle:
                        thisTrack.Title = result.Title;
                        thisTrack.Remix = result.Remix;
                        thisTrack.Subtitle = result.Subtitle;
                        thisTrack.Edited = true;
                        break;
                    // All four artist-and-title layouts produce the same Title and Artist fields.
                    // Only the template differs, so they share one branch that also rebuilds
                    // Artists from the single parsed name.
                    case ExtractModes.ArtistDashTitle or ExtractModes.ArtistSlashTitle or ExtractModes.TitleDashArtist or ExtractModes.TitleSlashArtist:
                        thisTrack.Title = result.Title;
                        thisTrack.Artist = result.Artist;
                        artistsList.Populate(result.Artist, result.Artist, string.Empty);
                        thisTrack.Artists = FromMultipleArtists(artistsList);
                        thisTrack.Edited = true;
                        break;
                    case ExtractModes.ArtistTitleFeat:
                        thisTrack.Title = result.Title;
                        thisTrack.Artist = result.Artist;
                        // The dotted forms are removed before the bare ones so the dot is not left
                        // behind. Example: "feat. Someone" becomes " Someone" rather than ".
                        // Someone". The remainder is added as a second artist entry with the "ft."
                        // function.
                        var featStatement = result.FeaturedArtist
                            .ReplaceInsensitive("feat.", "", StringComparison.CurrentCultureIgnoreCase)
                            .ReplaceInsensitive("feat", "", StringComparison.CurrentCultureIgnoreCase)
                            .ReplaceInsensitive("ft.", "", StringComparison.CurrentCultureIgnoreCase)
                            .ReplaceInsensitive("ft", "", StringComparison.CurrentCultureIgnoreCase);
                        artistsList.Populate(result.Artist, result.Artist, string.Empty);
                        artistsList.AddItem("ft.", featStatement);
                        thisTrack.Artists = FromMultipleArtists(artistsList);
                        thisTrack.Edited = true;
                        break;
                }
            }
            else
            {
                // Attempt subtitle alone (might have album title embedded)
                if (extractMode == ExtractModes.Subtitle)
                {
                    const string template2 = "{{title}} [{{subtitle}}]";
                    result = stringToTag.GetResultSet(template2, originalTitle, true);
                    if (result != null && result.Match)
                    {
                        thisTrack.Title = result.Title;
                        thisTrack.Subtitle = result.Subtitle;
                        thisTrack.Edited = true;
                    }
                }
                else if (extractMode == ExtractModes.ArtistSlashTitle)
                {
                    // Plain split at the first slash. Example: "Artist / Song / Live" gives Artist
                    // "Artist" and Title "Song / Live", both trimmed.
                    var firstSlashPos = originalTitle.IndexOf("/", StringComparison.InvariantCultureIgnoreCase);
                    if (firstSlashPos != -1)
                    {
                        var artist = originalTitle.Substring(0, firstSlashPos).Trim();
                        var title = originalTitle.Substring(firstSlashPos + 1).Trim();
                        thisTrack.Title = title;
                        thisTrack.Artist = artist;
                        artistsList.Populate(artist, artist, string.Empty);
                        thisTrack.Artists = FromMultipleArtists(artistsList);
                        thisTrack.Edited = true;
                    }
                }
                else if (extractMode == ExtractModes.Remix)
                {
                    // Remix is tried in square brackets first, then in parentheses with no space
                    // before the opening bracket.
                    const string template2 = "{{title}} [{{remix}}]";
                    result = stringToTag.GetResultSet(template2, originalTitle, true);
                    if (result != null && result.Match)
                    {
                        thisTrack.Title = result.Title;
                        thisTrack.Remix = result.Remix;
                        thisTrack.Edited = true;
                    }
                    else
                    {
                        const string template3 = "{{title}}({{remix}})";
                        result = stringToTag.GetResultSet(template3, originalTitle, true);
                        if (result != null && result.Match)
                        {
                            thisTrack.Title = result.Title;
                            thisTrack.Remix = result.Remix;
                            thisTrack.Edited = true;
                        }
                    }
                }
                else if (extractMode == ExtractModes.RemixSubtitle)
                {
                    const string template2 = "{{title}} ({{remix}}) [{{subtitle}}]";
                    result = stringToTag.GetResultSet(template2, originalTitle, true);
                    if (result != null && result.Match)
                    {
                        thisTrack.Title = result.Title;
                        thisTrack.Remix = result.Remix;
                        thisTrack.Subtitle = result.Subtitle;
                        thisTrack.Edited = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits a single artist string into a combined artist list for each selected track. Tracks
    /// whose Artists list is null or already holds more than one entry are skipped by the property
    /// pattern.
    /// </summary>
    public static void ExtractMultipleArtists(RadGridView gridView)
    {
        foreach (var cell in gridView.SelectedCells)
        {
            var thisTrack = (HeliumTrack)cell.Item;
            if (thisTrack is { Artists.Count: <= 1 })
            {
                // The helper keeps its result in FullString and FullStringForSave after
                // PerformExtraction. It is resolved fresh for each track, so values never carry
                // over between tracks.
                var extractArtistHelper = ServiceLocator.Instance.Resolve<IExtractArtistHelper>();
                extractArtistHelper.PerformExtraction(thisTrack.Artist);

                thisTrack.Artist = extractArtistHelper.FullString;

                MultipleArtists artistsList = new();
                // The display string fills the first two arguments and the save form the third.
                // FromMultipleArtists then converts the result into the track's detail list.
                artistsList.Populate(extractArtistHelper.FullString, extractArtistHelper.FullString, extractArtistHelper.FullStringForSave);
                thisTrack.Artists = FromMultipleArtists(artistsList);

                thisTrack.Edited = true;
            }
        }
    }

    /// <summary>
    /// Lets the user parse the selected column's text with a custom pattern in the filename-to-tag
    /// dialog, then maps each match onto its track. It returns true when the dialog returns
    /// results, even if nothing matched, and false when nothing usable was selected or the dialog
    /// returned null.
    /// </summary>
    public static bool ExtractCustom(RadGridView gridView, string selectedColumn, ObservableCollection<HeliumTrack> tracks)
    {
        // filenamesToManage and indexes are parallel lists. Entry c of each belongs to the same
        // track, and the dialog's results are matched back by that position.
        List<string> filenamesToManage = [];
        List<int> indexes = [];
        // Cells are not de-duplicated here. Two selected cells in one row add that row's text
        // twice, unlike in FilenameToTag.
        foreach (var cell in gridView.SelectedCells)
        {
            var thisTrack = (HeliumTrack)cell.Item;
            var originalTitle = ObjectHelpers.GetPropValue(thisTrack, selectedColumn) as string;
            if (originalTitle != null)
            {
                filenamesToManage.Add(originalTitle);
                indexes.Add(thisTrack.Index);
            }
        }
        if (indexes.Count == 0)
        {
            MessageBoxWindow.ShowMessage("No valid items selected", "");
            return false;
        }

        var resultSets = FilenameToTagWindow.ShowCustomExtract(filenamesToManage);

        if (resultSets != null)
        {
            var c = 0;
            foreach (var resultSet in resultSets)
            {
                if (resultSet.IsMatch)
                {
                    int idx = indexes[c];
                    // Tracks are found by their Index property rather than by list position, so
                    // the grid's current sort order does not matter.
                    HeliumTrack? trackToProcess = tracks.FirstOrDefault(x => x.Index == idx);
                    if (trackToProcess != null)
                    {
                        trackToProcess.MapFromFilenameToTag(resultSet.ResultSet);
                        trackToProcess.Edited = true;
                    }
                }
                c++;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends the full paths of the selected tracks through the filename-to-tag dialog and applies
    /// each matched result to its track. It returns true whenever the dialog returns results and
    /// false when it returns null.
    /// </summary>
    public static bool FilenameToTag(RadGridView gridView, ObservableCollection<HeliumTrack> tracks)
    {
        List<string> filenamesToManage = [];
        List<int> indexes = [];
        // Several selected cells in one row would otherwise add the same file repeatedly. The set
        // keeps one entry per track Index, and the list keeps the order used for matching results
        // back.
        HashSet<int> indexSet = [];

        foreach (var cell in gridView.SelectedCells)
        {
            var thisTrack = (HeliumTrack)cell.Item;
            var idx = thisTrack.Index;
            if (!indexSet.Contains(idx))
            {
                // The full path is built from the folder and file name, so path segments can also
                // feed the pattern.
                filenamesToManage.Add(Path.Combine(thisTrack.Path, thisTrack.Filename));
                indexes.Add(thisTrack.Index);
                indexSet.Add(idx);
            }
        }

        var resultSets = FilenameToTagWindow.ShowFilenameToTag(filenamesToManage);

        if (resultSets != null)
        {
            var c = 0;
            foreach (var resultSet in resultSets)
            {
                var idx = indexes[c];
                if (resultSet.IsMatch)
                {
                    // By using LINQ FirstOrDefault() we automatically know we're processing the right track (by Index)
                    HeliumTrack? trackToProcess = tracks.FirstOrDefault(x => x.Index == idx);
                    if (trackToProcess != null)
                    {
                        trackToProcess.MapFromFilenameToTag(resultSet.ResultSet);
                        trackToProcess.Edited = true;
                    }
                }
                c++;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears a property only if its current value is a string. It first writes an empty string,
    /// and if reflection rejects that, writes 0. Any failure of the second attempt is swallowed.
    /// Non-string or null current values leave the track untouched and not marked Edited.
    /// </summary>
    private static void SafeSetValue(HeliumTrack thisTrack, object value, string activeColumn)
    {
        if (value is string)
        {
            try
            {
                ObjectHelpers.SetPropValue(thisTrack, activeColumn, string.Empty);
                thisTrack.Edited = true;
            }
            catch
            {
                try
                {
                    ObjectHelpers.SetPropValue(thisTrack, activeColumn, 0);
                    thisTrack.Edited = true;
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Clears the selected cells, choosing the property from each cell's own column. Artist,
    /// Popularity, Bpm, the two years and Genre are reset explicitly to empty or zero along with
    /// their linked data. Other columns go through SafeSetValue.
    /// </summary>
    public static void DeleteCell(RadGridView gridView, string selectedColumn)
    {
        foreach (var cell in gridView.SelectedCells)
        {
            var thisTrack = (HeliumTrack)cell.Item;
            // Selected cells whose item is not a track are skipped.
            if (thisTrack == null)
            {
                continue;
            }

            var columnToProcess = cell.Column.UniqueName;
            var value = ObjectHelpers.GetPropValue(thisTrack, columnToProcess);

            switch (columnToProcess)
            {
                case nameof(HeliumTrack.Artist):
                    thisTrack.Artist = string.Empty;
                    thisTrack.Artists = [new HeliumArtistDetailItem { Name = string.Empty }];
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.Popularity):
                    thisTrack.Obscure = 0;
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.Bpm):
                    thisTrack.Bpm = 0;
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.RelYear):
                    thisTrack.ReleaseYear = 0;
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.RecYear):
                    thisTrack.RecordingYear = 0;
                    thisTrack.Edited = true;
                    break;
                case nameof(HeliumTrack.Genre):
                    thisTrack.Genre = string.Empty;
                    // Genres is emptied in place rather than replaced. A null list is left as it
                    // is.
                    thisTrack.Genres?.Clear();
                    thisTrack.Edited = true;
                    break;
                default:
                    // In the fallback the property name comes from selectedColumn, with Label
                    // mapped to Publisher, while the value passed along was read from the cell's
                    // own column.
                    var finalPropName = selectedColumn == "Label" ? nameof(HeliumTrack.Publisher) : selectedColumn;
                    SafeSetValue(thisTrack, value, finalPropName);
                    break;
            }
        }
    }

    /// <summary>
    /// Applies the configured capitalization to the text in each selected cell. The style comes
    /// from the column's Tag through CapitalizationFieldSettings, so columns can use different
    /// rules.
    /// </summary>
    public static void Capitalize(RadGridView gridView)
    {
        var wordReplacerCapitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
        foreach (var cell in gridView.SelectedCells)
        {
            var thisTrack = (HeliumTrack)cell.Item;
            var column = cell.Column;
            var columnToProcess = column.UniqueName;
            // Reads use the column's unique name while writes use uniqueName, where Label has been
            // mapped to Publisher.
            var uniqueName = columnToProcess == "Label" ? nameof(HeliumTrack.Publisher) : columnToProcess;

            var tag = column.Tag as string;

            var value = ObjectHelpers.GetPropValue(thisTrack, columnToProcess) as string;
            // Non-string values, including numeric columns and null text, are skipped and not
            // marked Edited.
            if (value != null)
            {
                if (uniqueName == nameof(HeliumTrack.Artist))
                {
                    var capitalizationType = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                    value = wordReplacerCapitalizer.Process(value, capitalizationType);
                    ObjectHelpers.SetPropValue(thisTrack, uniqueName, value);

                    // For Artist, every name in the detail list is processed with the same rule as
                    // the display string, so the list and the string agree.
                    if (thisTrack.Artists != null)
                    {
                        foreach (var artist in thisTrack.Artists)
                        {
                            value = wordReplacerCapitalizer.Process(artist.Name, capitalizationType);
                            artist.Name = value;
                        }
                    }
                    
                    thisTrack.Edited = true;
                }
                else
                {
                    var capitalizationType = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                    value = wordReplacerCapitalizer.Process(value, capitalizationType);

                    ObjectHelpers.SetPropValue(thisTrack!, uniqueName, value);
                    thisTrack.Edited = true;
                }
            }
        }
    }

    /// <summary>
    /// Opens the online tag download for the selected tracks through a tag editor view model built
    /// just for this call. If the download reports success, the downloaded tags are copied back
    /// onto the grid's tracks in the same order. It returns false if nothing is selected or the
    /// download does not succeed.
    /// </summary>
    public static bool DownloadTracksTagDownloader(RadGridView gridView)
    {
        List<HeliumTrack> tracks = [];
        // Cells are de-duplicated by full file name so each file is sent once, however many of its
        // cells are selected.
        HashSet<string> fullScannedPaths = [];
        foreach (var cell in gridView.SelectedCells)
        {
            var thisTrack = (HeliumTrack)cell.Item;
            if (!fullScannedPaths.Contains(thisTrack.FullFilename))
            {
                tracks.Add(thisTrack);
                fullScannedPaths.Add(thisTrack.FullFilename);
            }
        }

        if (tracks.Count == 0)
        {
            MessageBoxWindow.ShowMessage("No tracks selected", "");
            return false;
        }

        var stringToTagger = ServiceLocator.Instance.Resolve<ITagToString>();
        var pictureCache = ServiceLocator.Instance.Resolve<IPictureCache>();
        var iMusicKeyEngine = ServiceLocator.Instance.Resolve<IMusicKeyEngine>();
        var bassPlayer = ServiceLocator.Instance.BassPlayer;
        var wordReplacerCapitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
        var filenameService = ServiceLocator.Instance.Resolve<IFilenameToTagSettingsService>();
        // The view model is built outside the usual editor window from services resolved here. Its
        // first constructor argument is passed as null.
        var tagEditorVm = new TagEditorVm(null, stringToTagger, pictureCache, iMusicKeyEngine, bassPlayer,
            wordReplacerCapitalizer, filenameService);

        var totalTracks = tagEditorVm.SelectedRows.Count;
        tagEditorVm.PopulateFromTracks(tracks);

        // The source passed in is Discogs, with empty search text and zero or false for the
        // remaining options.
        var (success, indexesLoaded) = CdRipperDownloadContainerWindow.InvokeCdRipDownloader(tagEditorVm,
            TagDownloaderSource.Discogs, "", 0,
            false, totalTracks, 0);

        if (success)
        {
            var c = 0;
            // tagEditorVm.Tags[c] is taken to match tracks[c]. This relies on PopulateFromTracks
            // keeping the order of the list it received.
            foreach (var track in tracks)
            {
                var cdRipperDownloadTag = tagEditorVm.Tags[c];
                CdRipperDownloadHelpers.MapToHeliumTrack(cdRipperDownloadTag, track);

                track.Edited = true;
                c++;
            }

            return true;
        }
        
        return false;
    }
}
