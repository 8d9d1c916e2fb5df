/*
 * Copies one cell's value from a source row of the tag grid to other rows, either downward or down
 * the whole column. DoApplyToColumn and DoApplyDown are the grid-facing entry points. They check
 * the cell name and row, take an undo snapshot through the supplied callback, and get the value
 * from the cell editor or the source row. They then hand off to ApplyDown or ApplyToColumn, which
 * share the per-field rules: Artist also clones or rebuilds the multiple-artist list, and the
 * three year fields keep month and day from the source row. Every changed row is then passed to
 * TagEditorUtils.AdjustSortOrder with the autoSetSortOrder flag.
 */
using Helium.Abstractions.Models;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Types;
using Helium.Core.Utils.Extensions;
using ZalreLia.TagFormats.ID3v2;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using ABS = ZalreLia.Abstractions.Types;

namespace Helium.App.Features.TagEditor;

public static class ApplyService
{
    /// <summary>
    /// Writes value into field for the target rows. With two or more selected rows the targets are
    /// the selected entries after the first, so selection [4, 7, 9] updates rows 7 and 9. Otherwise
    /// the targets are every row after startRow to the end of the list, so startRow 2 in a 5-row
    /// grid updates rows 3 and 4.
    /// </summary>
    public static void ApplyDown(int startRow, object value, string field, TagItem originalItem, List<int> selectedRows, ObservableCollection<TagItem> tags, bool autoSetSortOrder)
    {
        // Captured once; every target row receives its own clone of the source row's
        // MultipleArtists.
        var origMultipleArtists = originalItem.MultipleArtists;
        if (selectedRows.Count > 1)
        {
            // Starts at 1 to skip the first selected entry, which acts as the source; rows are
            // visited in list order, not in row-number order.
            for (int row = 1; row < selectedRows.Count; row++)
            {
                var nextRowIndex = selectedRows[row];
                var currentTrackTag = tags[nextRowIndex];

                switch (field)
                {
                    case "Artist":
                        currentTrackTag.Artist = (string) value;
                        // When the source row has a multiple-artist list, the target gets a clone
                        // and the case ends here, so the rebuild and NotifyArtistUpdated below do
                        // not run for that row.
                        if (origMultipleArtists != null)
                        {
                            currentTrackTag.MultipleArtists = origMultipleArtists.Clone();
                            break;
                        }
                        // With no source list, the target's own list is rebuilt from the new
                        // Artist and the target's existing ArtistSortOrder, with the list's
                        // previous save string as the third argument.
                        var artistForReplacement = currentTrackTag.MultipleArtists.GetContentStringForSave;
                        currentTrackTag.MultipleArtists.Populate(currentTrackTag.Artist, currentTrackTag.ArtistSortOrder, artistForReplacement);
                        currentTrackTag.NotifyArtistUpdated();
                        break;
                    case "ReleaseYear":
                        // A value that is not an int becomes year 0, and month and day come from
                        // the source row rather than the target.
                        TagEditorUtils.ApplyReleaseYear(currentTrackTag, value as int? ?? 0, originalItem.RelDateMonth, originalItem.RelDateDay);
                        break;
                    case "RecordingYear":
                        TagEditorUtils.ApplyRecordingYear(currentTrackTag, value as int? ?? 0, originalItem.RecDateMonth, originalItem.RecDateDay);
                        break;
                    case "OrgYear":
                        TagEditorUtils.ApplyOriginalYear(currentTrackTag, value as int? ?? 0, originalItem.OrgDateMonth, originalItem.OrgDateDay);
                        break;
                    default:
                        currentTrackTag.SetPropValue(field, value);
                        break;
                }
                // Runs for every field, including the Artist clone path that leaves the switch
                // early.
                TagEditorUtils.AdjustSortOrder(currentTrackTag, autoSetSortOrder);
            }
        }
        else
        {
            for (var row = startRow + 1; row < tags.Count; row++)
            {
                var nextRowIndex = row;
                // tempDay holds the year taken from value, or 0 when value is not an int; it is
                // recomputed per row but is the same each time.
                var tempDay = value as int? ?? 0;
                var currentTrackTag = tags[nextRowIndex];
                
                switch (field)
                {
                    case "Artist":
                        currentTrackTag.Artist = (string) value;
                        if (origMultipleArtists != null)
                        {
                            currentTrackTag.MultipleArtists = origMultipleArtists.Clone();
                            break;
                        }
                        var artistForReplacement = currentTrackTag.MultipleArtists.GetContentStringForSave;
                        currentTrackTag.MultipleArtists.Populate(currentTrackTag.Artist, currentTrackTag.ArtistSortOrder, artistForReplacement);
                        currentTrackTag.NotifyArtistUpdated();
                        break;
                    case "ReleaseYear":
                        TagEditorUtils.ApplyReleaseYear(currentTrackTag, tempDay, originalItem.RelDateMonth, originalItem.RelDateDay);
                        break;
                    case "RecordingYear":
                        TagEditorUtils.ApplyRecordingYear(currentTrackTag, tempDay, originalItem.RecDateMonth, originalItem.RecDateDay);
                        break;
                    case "OrgYear":
                        TagEditorUtils.ApplyOriginalYear(currentTrackTag, tempDay, originalItem.OrgDateMonth, originalItem.OrgDateDay);
                        break;
                    default:
                        currentTrackTag.SetPropValue(field, value);
                        break;
                }
                TagEditorUtils.AdjustSortOrder(currentTrackTag, autoSetSortOrder);
            }
        }
    }

    /// <summary>
    /// Writes value into field on every row, the source row included. The field name is stored in
    /// HeliumGlobal.Instance.CurrentStringArg before any row changes.
    /// </summary>
    public static void ApplyToColumn(object value, string field, TagItem originalItem, ObservableCollection<TagItem> tags, bool autoSetSortOrder)
    {
        HeliumGlobal.Instance.CurrentStringArg = field;
        var origMultipleArtists = originalItem.MultipleArtists;
        foreach (var track in tags)
        {
            var tempDay = value as int? ?? 0;
            switch (field)
            {
                case "Artist":
                    track.Artist = (string) value;
                    if (origMultipleArtists != null)
                    {
                        // Each row gets its own clone here, as in ApplyDown.
                        track.MultipleArtists = origMultipleArtists.Clone();
                        break;
                    }
                    var artistForReplacement = track.MultipleArtists.GetContentStringForSave;
                    track.MultipleArtists.Populate(track.Artist, track.ArtistSortOrder, artistForReplacement);
                    track.NotifyArtistUpdated();
                    break;
                case "ReleaseYear":
                    TagEditorUtils.ApplyReleaseYear(track, tempDay, originalItem.RelDateMonth, originalItem.RelDateDay);
                    break;
                case "RecordingYear":
                    TagEditorUtils.ApplyRecordingYear(track, tempDay, originalItem.RecDateMonth, originalItem.RecDateDay);
                    break;
                case "OrgYear":
                    TagEditorUtils.ApplyOriginalYear(track, tempDay, originalItem.OrgDateMonth, originalItem.OrgDateDay);
                    break;
                case "Comments":
                    // A plain string is wrapped as a single COMM frame with language ENG and an
                    // empty description, replacing the row's comment list. Any other value, such
                    // as an existing frame list, is set unchanged.
                    if (value is string comment)
                    {
                        var comFrame = new Id3V2COMMFrame("COMM")
                        {
                            Language = "ENG", Description = string.Empty, Content = comment
                        };
                        track.SetPropValue(field, new List<Id3V2COMMFrame> { comFrame });
                        break;
                    }
                    track.SetPropValue(field, value);
                    break;
                default:
                    track.SetPropValue(field, value);
                    break;
            }
            TagEditorUtils.AdjustSortOrder(track, autoSetSortOrder);
        }
    }

    /// <summary>
    /// Column apply started from the grid. It does nothing for an empty cell name, a row outside
    /// tags or a null row. When the active cell is being edited the value comes from its editor;
    /// otherwise it is read from the source row's property.
    /// </summary>
    public static void DoApplyToColumn(string cell, int row, ObservableCollection<TagItem> tags, GridViewCell activeCell, bool autoSetSortOrder, 
                                       Action createUndoDataAction)
    {
        if (string.IsNullOrEmpty(cell))
        {
            return;
        }
        if (row < 0 || row >= tags.Count)
        {
            return;
        }
        var currentTag = tags[row];
        if (currentTag == null)
        {
            return;
        }
        if (activeCell is {IsInEditMode: true})
        {
            // The undo snapshot is taken before any row changes; the non-edit branch below
            // takes its own.
            createUndoDataAction?.Invoke();
            var tag = activeCell.Column?.Tag as string;

            if (TagEditorUtils.IsReadonlyCell(cell))
            {
                return;
            }
            // Numeric cells read the spinner's value and cast it to int, dropping any fraction
            // (3.7 becomes 3). With no spinner or no value nothing is applied, but the edit is
            // still committed.
            if (TagEditorUtils.IsNumericCell(cell))
            {
                var child = activeCell.ChildrenOfType<RadNumericUpDown>().FirstOrDefault();
                if (child != null)
                {
                    if (child.Value != null)
                    {
                        ApplyToColumn((int)child.Value, cell, currentTag, tags, autoSetSortOrder);
                    }
                }
                activeCell.CommitEdit();
                return;
            }

            RadComboBox? bindableComboBox;
            TextBox? textBox = null;
            
            bindableComboBox = activeCell.ChildrenOfType<RadComboBox>()
                .FirstOrDefault();
            // An editable combo box holds its typed text in an inner TextBox, and that text takes
            // priority over the selected index.
            if (bindableComboBox != null)
            {
                textBox = bindableComboBox.ChildrenOfType<TextBox>()
                    .FirstOrDefault();
            }

            if (textBox != null)
            {
                var txt = textBox.Text;
                // With the capitalizer on, the text is processed with the capitalization type
                // looked up by the column's Tag string.
                if (HeliumGlobal.Instance.CapitalizerActive)
                {
                    var capitalizerType = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                    txt = ServiceLocator.Instance.WordReplacerCapitalizer.Process(txt, capitalizerType);   
                }
                ApplyToColumn(txt, cell, currentTag, tags, autoSetSortOrder);
            }
            else if (bindableComboBox != null)
            {
                // Without a text box, the selected index is the value. For ReleaseType and Quality
                // it is cast through byte to the enum, so index 2 becomes enum value 2; Popularity
                // gets the plain int. Other cells apply nothing here.
                switch (cell)
                {
                    case "ReleaseType":
                        ApplyToColumn((ABS.ReleaseTypes)(byte)bindableComboBox.SelectedIndex, cell, currentTag, tags, autoSetSortOrder);
                        break;
                    case "Popularity":
                        ApplyToColumn(bindableComboBox.SelectedIndex, cell, currentTag, tags, autoSetSortOrder);
                        break;
                    case "Quality":
                        ApplyToColumn((ABS.TrackQuality)(byte)bindableComboBox.SelectedIndex, cell, currentTag, tags, autoSetSortOrder);
                        break;
                }
            }
            // The edit is committed only after every row has been written.
            activeCell.CommitEdit();
        }
        else
        {
            // no edit mode
            if (TagEditorUtils.IsReadonlyCell(cell))
            {
                return;
            }
            // Outside edit mode, the value copied is what the source row already holds under the
            // property named by cell.
            var value = currentTag.GetPropValue(cell);
            createUndoDataAction?.Invoke();
            ApplyToColumn(value, cell, currentTag, tags, autoSetSortOrder);
        }
    }

    /// <summary>
    /// Apply-down started from the grid. The undo snapshot is taken straight after the cell-name
    /// check, before the row is read. If the cell is being edited, the edit is committed first and
    /// the value re-read, so the freshly typed value is what gets copied. Any exception, including
    /// a row outside tags, is caught and ends the operation without a message.
    /// </summary>
    public static void DoApplyDown(string cell, int row, ObservableCollection<TagItem> tags, GridViewCell activeCell, bool autoSetSortOrder, Action createUndoDataAction,
                                   List<int> selectedRows)
    {
        if (string.IsNullOrEmpty(cell))
        {
            return;
        }
        ServiceLocator.Instance.Log.Info("### DoApplyDown");
        createUndoDataAction?.Invoke();
        try
        {
            var currentTag = tags[row];
            var value = currentTag.GetPropValue(cell);
            if (activeCell is {IsInEditMode: true})
            {
                activeCell.CommitEdit(); 
                value = currentTag.GetPropValue(cell);
            }
            
            if(cell=="Artist")
            {
                ApplyDown(row, value, cell, currentTag, selectedRows, tags, autoSetSortOrder);
            }
            else
            {
                ApplyDown(row, value, cell, currentTag, selectedRows, tags, autoSetSortOrder);
            }
        }
        catch (Exception)
        {
        }
    }
}
