// Stand-in for Telerik UI for WPF: the event args RadGridView raises (Telerik.Windows.Controls and
// Telerik.Windows.Controls.GridView), plus GridViewCellInfo and the grouping/edit enums.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public enum GridViewEditAction
    {
        Commit,
        Cancel
    }

    public enum GroupingEventAction
    {
        New,
        Remove,
        Move,
        Sort
    }

    /// <summary>A cell of the selection: the row item and the column.</summary>
    public class GridViewCellInfo
    {
        public GridViewCellInfo(object item, GridViewColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }

        public GridViewColumn Column { get; }
    }

    public class GridViewBeginningEditRoutedEventArgs : RadRoutedEventArgs
    {
        public GridViewBeginningEditRoutedEventArgs(RoutedEvent routedEvent, GridViewCell cell, GridViewRow row, FrameworkElement editingElement) : base(routedEvent)
        {
            Cell = cell;
            Row = row;
            EditingElement = editingElement;
        }

        public GridViewCell Cell { get; }

        public GridViewRow Row { get; }

        public FrameworkElement EditingElement { get; }

        public bool? Cancel { get; set; }
    }

    public class GridViewCellEditEndedEventArgs : RadRoutedEventArgs
    {
        public GridViewCellEditEndedEventArgs(RoutedEvent routedEvent, GridViewCell cell, GridViewEditAction editAction, FrameworkElement editingElement, object newData) : base(routedEvent)
        {
            Cell = cell;
            EditAction = editAction;
            EditingElement = editingElement;
            NewData = newData;
        }

        public GridViewCell Cell { get; }

        public GridViewEditAction EditAction { get; }

        public FrameworkElement EditingElement { get; }

        public object NewData { get; }

        public bool Cancel { get; set; }
    }

    public class GridViewSortingEventArgs : RadRoutedEventArgs
    {
        public GridViewSortingEventArgs(RoutedEvent routedEvent, GridViewColumn column, SortingState oldSortingState, SortingState newSortingState, GridViewDataControl dataControl) : base(routedEvent)
        {
            Column = column;
            OldSortingState = oldSortingState;
            NewSortingState = newSortingState;
            DataControl = dataControl;
        }

        public GridViewSortingEventArgs(GridViewColumn column, SortingState oldSortingState, SortingState newSortingState)
            : this(GridViewDataControl.SortingRoutedEvent, column, oldSortingState, newSortingState, column?.DataControl)
        {
        }

        public GridViewColumn Column { get; }

        public SortingState OldSortingState { get; }

        public SortingState NewSortingState { get; set; }

        public GridViewDataControl DataControl { get; }

        public bool Cancel { get; set; }
    }

    public class GridViewSortedEventArgs : EventArgs
    {
        public GridViewSortedEventArgs(GridViewColumn column)
        {
            Column = column;
        }

        public GridViewColumn Column { get; }
    }

    public class GridViewColumnEventArgs : RadRoutedEventArgs
    {
        public GridViewColumnEventArgs(RoutedEvent routedEvent, GridViewColumn column) : base(routedEvent)
        {
            Column = column;
        }

        public GridViewColumn Column { get; }
    }

    public class ColumnWidthChangedEventArgs : RadRoutedEventArgs
    {
        public ColumnWidthChangedEventArgs(RoutedEvent routedEvent, GridViewColumn column, DataGridLength newWidth) : base(routedEvent)
        {
            Column = column;
            NewWidth = newWidth;
        }

        public GridViewColumn Column { get; }

        public DataGridLength NewWidth { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>The selection changed: added and removed row items.</summary>
    public class SelectionChangeEventArgs : SelectionChangedEventArgs
    {
        public SelectionChangeEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent, removedItems, addedItems)
        {
        }
    }

    /// <summary>
    /// These args carry no data in this stub. Telerik's version reports the cells added to and
    /// removed from the selection.
    /// </summary>
    public class GridViewSelectedCellsChangedEventArgs : EventArgs
    {
    }

    public class GridViewGroupingEventArgs : EventArgs
    {
        public GridViewGroupingEventArgs(GroupingEventAction action, IGroupDescriptor groupDescriptor)
        {
            Action = action;
            GroupDescriptor = groupDescriptor;
        }

        public GroupingEventAction Action { get; }

        public IGroupDescriptor GroupDescriptor { get; }

        public bool Cancel { get; set; }
    }

    public class GridViewGroupedEventArgs : EventArgs
    {
        public GridViewGroupedEventArgs(GroupingEventAction action, IGroupDescriptor groupDescriptor)
        {
            Action = action;
            GroupDescriptor = groupDescriptor;
        }

        public GroupingEventAction Action { get; }

        public IGroupDescriptor GroupDescriptor { get; }
    }

    public class GridViewFilteredEventArgs : EventArgs
    {
    }

    public class GroupRowCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class GridViewElementExportingToDocumentEventArgs : EventArgs
    {
        public GridViewElementExportingToDocumentEventArgs(ExportElement element, object value)
        {
            Element = element;
            Value = value;
        }

        public ExportElement Element { get; }

        public object Value { get; set; }
    }

    /// <summary>Export of one cell: the element kind, the value written and the cell's column.</summary>
    public class GridViewCellExportingEventArgs : GridViewElementExportingToDocumentEventArgs
    {
        public GridViewCellExportingEventArgs(ExportElement element, object value, GridViewColumn column) : base(element, value)
        {
            Column = column;
        }

        public GridViewColumn Column { get; }
    }

    public enum ExportElement
    {
        Table,
        HeaderRow,
        HeaderCell,
        Row,
        Cell,
        FooterRow,
        FooterCell,
        GroupHeaderRow,
        GroupHeaderCell
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(GridViewCell cell)
        {
            Cell = cell;
        }

        public GridViewCell Cell { get; }
    }

    public class RowEventArgs : EventArgs
    {
        public RowEventArgs(GridViewRow row)
        {
            Row = row;
        }

        public GridViewRow Row { get; }
    }

    public class GridViewSelectionChangingEventArgs : SelectionChangingEventArgs
    {
        public GridViewSelectionChangingEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent, removedItems, addedItems)
        {
        }
    }
}
