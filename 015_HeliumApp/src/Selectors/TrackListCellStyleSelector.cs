/*
 * Chooses cell styles for track rows in a Telerik grid, giving non-editable columns DisabledStyle
 * and leaving all other cells on the grid's default style.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Selectors;

public class TrackListCellStyleSelector : StyleSelector
{
    /// <inheritdoc />
    public override Style? SelectStyle(object item, DependencyObject container)
    {
        if (item is HeliumTrack track)
        {
            // The cast throws unless the container is a GridViewCell.
            var cell = (GridViewCell)container;
            var tag = (string)cell.Column.Tag;
            var property = cell.Column.UniqueName;
            
            // For full-read-only tracks, don't override anything
            if (cell.ParentDataControl is RadGridView { IsReadOnly: true })
            {
                return null;
            }
            
            // The column's UniqueName serves as the property name checked for editability.
            if (!TrackListHelpers.CanEdit(property))
            {
                return DisabledStyle;
            }
        }

        // Null keeps the default style, including for non-track items.
        return null;
    }
    
    public Style DisabledStyle { get; set; }
    public Style UnsupportedStyle { get; set; }
}
