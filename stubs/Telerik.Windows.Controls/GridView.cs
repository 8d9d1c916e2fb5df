// Stand-in for Telerik UI for WPF: RadGridView (Telerik.Windows.Controls) with its base GridViewDataControl, rows,
// cells and keyboard commands (Telerik.Windows.Controls.GridView), built on WPF's DataGrid. Columns, grouping,
// filtering and sorting descriptors are turned into the DataGrid's columns and collection view; the DataGrid's own
// events are raised again with the Rad event args.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class RadGridView : GridViewDataControl
    {
    }

    /// <summary>Base of the grid's rows.</summary>
    public class RadRowItem : DataGridRow
    {
    }

    /// <summary>The commands a keyboard command provider hands to the grid.</summary>
    public static class RadGridViewCommands
    {
        /// <summary>
        /// This stub defines only the eight commands that its key handling uses. Telerik's
        /// RadGridViewCommands has many more, among them MoveLeft, MoveRight, BeginInsert and
        /// SelectAll.
        /// </summary>
        public static RoutedUICommand Delete { get; } = new RoutedUICommand("Delete", "Delete", typeof(RadGridViewCommands));

        public static RoutedUICommand BeginEdit { get; } = new RoutedUICommand("BeginEdit", "BeginEdit", typeof(RadGridViewCommands));

        public static RoutedUICommand CommitEdit { get; } = new RoutedUICommand("CommitEdit", "CommitEdit", typeof(RadGridViewCommands));

        public static RoutedUICommand CancelRowEdit { get; } = new RoutedUICommand("CancelRowEdit", "CancelRowEdit", typeof(RadGridViewCommands));

        public static RoutedUICommand MoveDown { get; } = new RoutedUICommand("MoveDown", "MoveDown", typeof(RadGridViewCommands));

        public static RoutedUICommand MoveUp { get; } = new RoutedUICommand("MoveUp", "MoveUp", typeof(RadGridViewCommands));

        public static RoutedUICommand MoveNext { get; } = new RoutedUICommand("MoveNext", "MoveNext", typeof(RadGridViewCommands));

        public static RoutedUICommand ActivateRow { get; } = new RoutedUICommand("ActivateRow", "ActivateRow", typeof(RadGridViewCommands));
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>What a click selects in the grid: whole rows, single cells, or both.</summary>
    public enum GridViewSelectionUnit
    {
        FullRow,
        Cell,
        Mixed
    }

    /// <summary>Says which commands a key press runs in the grid.</summary>
    public interface IKeyboardCommandProvider
    {
        IEnumerable<ICommand> ProvideCommandsForKey(Key key);
    }

    /// <summary>The grid's own key handling: Delete deletes, F2 edits, Enter commits, Escape cancels, arrows move.</summary>
    public class DefaultKeyboardCommandProvider : IKeyboardCommandProvider
    {
        public DefaultKeyboardCommandProvider(GridViewDataControl grid)
        {
            Grid = grid;
        }

        protected GridViewDataControl Grid { get; }

        public virtual IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            var commands = new List<ICommand>();
            // Only these seven keys give commands in this stub, and every other key gives an empty
            // list. Telerik's default provider also returns commands for keys such as Left, Right,
            // Home, End, PageUp and PageDown.
            switch (key)
            {
                case Key.Delete:
                    commands.Add(RadGridViewCommands.Delete);
                    break;
                case Key.F2:
                    commands.Add(RadGridViewCommands.BeginEdit);
                    break;
                case Key.Enter:
                    commands.Add(RadGridViewCommands.CommitEdit);
                    commands.Add(RadGridViewCommands.ActivateRow);
                    break;
                case Key.Escape:
                    commands.Add(RadGridViewCommands.CancelRowEdit);
                    break;
                case Key.Down:
                    commands.Add(RadGridViewCommands.MoveDown);
                    break;
                case Key.Up:
                    commands.Add(RadGridViewCommands.MoveUp);
                    break;
                case Key.Tab:
                    commands.Add(RadGridViewCommands.MoveNext);
                    break;
            }

            return commands;
        }
    }

    /// <summary>
    /// A DataGrid with the RadGridView surface: GridViewColumn columns, group/filter/sort descriptors, a keyboard
    /// command provider, paste from the clipboard, and the Rad events (BeginningEdit, CellEditEnded, Sorting, Sorted,
    /// Grouping, Grouped, Filtered, SelectionChanging, SelectionChanged, SelectedCellsChanged, ColumnReordered,
    /// ColumnWidthChanged, DataLoaded, RowActivated, Pasted, GroupRowIsExpandedChanging, CellLoaded, CellUnloaded).
    /// </summary>
    public class GridViewDataControl : DataGrid
    {
        /// <summary>
        /// IsBusy is only stored here and changes nothing on screen. Telerik's grid shows a busy
        /// indicator over its rows while it is true.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false));

        /// <summary>
        /// This stub has no group panel, so ShowGroupPanel has no effect and grouping comes only
        /// from GroupDescriptors. Telerik shows a panel above the headers where columns are dragged
        /// to group.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(
            nameof(ShowGroupPanel), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        /// <summary>
        /// Nothing in this stub reads IsFilteringAllowed, and no filter buttons appear in the
        /// headers, so filtering comes only from FilterDescriptors. In Telerik, true shows the
        /// column filtering controls.
        /// </summary>
        public static readonly DependencyProperty IsFilteringAllowedProperty = DependencyProperty.Register(
            nameof(IsFilteringAllowed), typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        public static readonly DependencyProperty RowIndicatorVisibilityProperty = DependencyProperty.Register(
            nameof(RowIndicatorVisibility), typeof(Visibility), typeof(GridViewDataControl),
            new PropertyMetadata(Visibility.Visible, (d, e) => ((DataGrid)d).HeadersVisibility = (Visibility)e.NewValue == Visibility.Visible ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column));

        /// <summary>Mixed (rows and cells) is the DataGrid's cell-or-row-header selection.</summary>
        public static readonly new DependencyProperty SelectionUnitProperty = DependencyProperty.Register(
            nameof(SelectionUnit), typeof(GridViewSelectionUnit), typeof(GridViewDataControl),
            new PropertyMetadata(GridViewSelectionUnit.FullRow, (d, e) => ((DataGrid)d).SelectionUnit = (GridViewSelectionUnit)e.NewValue switch
            {
                GridViewSelectionUnit.Cell => DataGridSelectionUnit.Cell,
                GridViewSelectionUnit.Mixed => DataGridSelectionUnit.CellOrRowHeader,
                _ => DataGridSelectionUnit.FullRow
            }));

        public static readonly RoutedEvent BeginningEditRoutedEvent = Register<EventHandler<GridViewBeginningEditRoutedEventArgs>>("BeginningEdit");
        public static readonly RoutedEvent CellEditEndedEvent = Register<EventHandler<GridViewCellEditEndedEventArgs>>("CellEditEnded");
        public static readonly RoutedEvent SortingRoutedEvent = Register<EventHandler<GridViewSortingEventArgs>>("Sorting");
        public static readonly RoutedEvent SelectionChangingEvent = Register<EventHandler<SelectionChangingEventArgs>>("SelectionChanging");
        public static readonly new RoutedEvent SelectionChangedEvent = Register<EventHandler<SelectionChangeEventArgs>>("SelectionChanged");
        public static readonly RoutedEvent ColumnReorderedEvent = Register<EventHandler<GridViewColumnEventArgs>>("ColumnReordered");
        public static readonly RoutedEvent ColumnWidthChangedEvent = Register<EventHandler<ColumnWidthChangedEventArgs>>("ColumnWidthChanged");
        public static readonly RoutedEvent PastedEvent = Register<EventHandler<RadRoutedEventArgs>>("Pasted");

        private readonly DispatcherTimer dataLoadedTimer;
        private bool revertingSelection;
        private IKeyboardCommandProvider keyboardCommandProvider;

        public GridViewDataControl()
        {
            AutoGenerateColumns = true;
            Columns = new GridViewColumnCollection();
            Columns.CollectionChanged += OnColumnsChanged;
            SelectedItems.CollectionChanged += OnSelectedItemsChanged;
            GroupDescriptors.CollectionChanged += OnGroupDescriptorsChanged;
            FilterDescriptors.CollectionChanged += (s, e) => ApplyFilter();
            SortDescriptors.CollectionChanged += (s, e) => ApplySortDescriptors();
            keyboardCommandProvider = new DefaultKeyboardCommandProvider(this);
            dataLoadedTimer = new DispatcherTimer(DispatcherPriority.Loaded, Dispatcher) { Interval = TimeSpan.Zero };
            dataLoadedTimer.Tick += (s, e) =>
            {
                dataLoadedTimer.Stop();
                DataLoaded?.Invoke(this, EventArgs.Empty);
            };
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => Paste(), (s, e) => e.CanExecute = !IsReadOnly));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.Delete, (s, e) => ApplicationCommands.Delete.Execute(null, this)));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.BeginEdit, (s, e) => BeginEdit()));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.CommitEdit, (s, e) => CommitEdit()));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.CancelRowEdit, (s, e) => CancelEdit(DataGridEditingUnit.Row)));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.MoveDown, (s, e) => MoveCurrent(1)));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.MoveUp, (s, e) => MoveCurrent(-1)));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.MoveNext, (s, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.Next))));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.ActivateRow, (s, e) => ActivateRow(ContainerFromItem(CurrentItem))));
        }

        private static RoutedEvent Register<THandler>(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(THandler), typeof(GridViewDataControl));
        }

        public new GridViewColumnCollection Columns { get; }

        public GroupDescriptorCollection GroupDescriptors { get; } = new GroupDescriptorCollection();

        public FilterDescriptorCollection FilterDescriptors { get; } = new FilterDescriptorCollection();

        public SortDescriptorCollection SortDescriptors { get; } = new SortDescriptorCollection();

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public bool ShowGroupPanel
        {
            get { return (bool)GetValue(ShowGroupPanelProperty); }
            set { SetValue(ShowGroupPanelProperty, value); }
        }

        public bool IsFilteringAllowed
        {
            get { return (bool)GetValue(IsFilteringAllowedProperty); }
            set { SetValue(IsFilteringAllowedProperty, value); }
        }

        public Visibility RowIndicatorVisibility
        {
            get { return (Visibility)GetValue(RowIndicatorVisibilityProperty); }
            set { SetValue(RowIndicatorVisibilityProperty, value); }
        }

        public new GridViewSelectionUnit SelectionUnit
        {
            get { return (GridViewSelectionUnit)GetValue(SelectionUnitProperty); }
            set { SetValue(SelectionUnitProperty, value); }
        }

        /// <summary>
        /// Nothing in this stub reads this plain property. In Telerik it makes a cell whose text is
        /// cut off show its full text in a tooltip.
        /// </summary>
        public bool ShowToolTipOnTrimmedText { get; set; }

        public new GridViewColumn CurrentColumn
        {
            get { return base.CurrentColumn as GridViewColumn; }
            set { base.CurrentColumn = value; }
        }

        /// <summary>The key handling; null falls back to the default one.</summary>
        public IKeyboardCommandProvider KeyboardCommandProvider
        {
            get { return keyboardCommandProvider; }
            set { keyboardCommandProvider = value ?? new DefaultKeyboardCommandProvider(this); }
        }

        /// <summary>The selected row items; adding, removing or clearing here changes the grid's selection.</summary>
        public new ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        /// <summary>The selected cells as row item and column.</summary>
        public new IList<GridViewCellInfo> SelectedCells => base.SelectedCells.Select(c => new GridViewCellInfo(c.Item, c.Column as GridViewColumn)).ToList();

        /// <summary>The row being edited, or null.</summary>
        public GridViewRow RowInEditMode => Items.Cast<object>().Select(ContainerFromItem).FirstOrDefault(r => r != null && r.IsEditing);

        public new event EventHandler<GridViewBeginningEditRoutedEventArgs> BeginningEdit
        {
            add { AddHandler(BeginningEditRoutedEvent, value); }
            remove { RemoveHandler(BeginningEditRoutedEvent, value); }
        }

        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded
        {
            add { AddHandler(CellEditEndedEvent, value); }
            remove { RemoveHandler(CellEditEndedEvent, value); }
        }

        public new event EventHandler<GridViewSortingEventArgs> Sorting
        {
            add { AddHandler(SortingRoutedEvent, value); }
            remove { RemoveHandler(SortingRoutedEvent, value); }
        }

        public event EventHandler<SelectionChangingEventArgs> SelectionChanging
        {
            add { AddHandler(SelectionChangingEvent, value); }
            remove { RemoveHandler(SelectionChangingEvent, value); }
        }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public new event EventHandler<GridViewColumnEventArgs> ColumnReordered
        {
            add { AddHandler(ColumnReorderedEvent, value); }
            remove { RemoveHandler(ColumnReorderedEvent, value); }
        }

        public event EventHandler<ColumnWidthChangedEventArgs> ColumnWidthChanged
        {
            add { AddHandler(ColumnWidthChangedEvent, value); }
            remove { RemoveHandler(ColumnWidthChangedEvent, value); }
        }

        public event EventHandler<RadRoutedEventArgs> Pasted
        {
            add { AddHandler(PastedEvent, value); }
            remove { RemoveHandler(PastedEvent, value); }
        }

        public event EventHandler<GridViewSortedEventArgs> Sorted;

        public event EventHandler<GridViewGroupingEventArgs> Grouping;

        public event EventHandler<GridViewGroupedEventArgs> Grouped;

        public event EventHandler<GridViewFilteredEventArgs> Filtered;

        public new event EventHandler<GridViewSelectedCellsChangedEventArgs> SelectedCellsChanged;

        public event EventHandler<EventArgs> DataLoaded;

        public event EventHandler<RowEventArgs> RowActivated;

        public event EventHandler<GroupRowCancelEventArgs> GroupRowIsExpandedChanging;

        public event EventHandler<CellEventArgs> CellLoaded;

        public event EventHandler<CellEventArgs> CellUnloaded;

        /// <summary>
        /// This stub has no export methods and never raises ElementExportingToDocument. Telerik
        /// raises it for each element during an export such as ExportToXlsx.
        /// </summary>
        public event EventHandler<GridViewElementExportingToDocumentEventArgs> ElementExportingToDocument;

        /// <summary>Re-reads the items from the source.</summary>
        public void Rebind()
        {
            Items.Refresh();
        }

        public void ScrollIndexIntoView(int index)
        {
            if (index >= 0 && index < Items.Count)
                ScrollIntoView(Items[index]);
        }

        public void ExpandAllGroups()
        {
            SetGroupsExpanded(true);
        }

        public void CollapseAllGroups()
        {
            SetGroupsExpanded(false);
        }

        private void SetGroupsExpanded(bool expanded)
        {
            UpdateLayout();
            foreach (Expander expander in this.ChildrenOfType<Expander>())
                expander.IsExpanded = expanded;
        }

        internal GridViewRow ContainerFromItem(object item)
        {
            return item == null ? null : ItemContainerGenerator.ContainerFromItem(item) as GridViewRow;
        }

        internal void OnCellLoaded(GridViewCell cell)
        {
            CellLoaded?.Invoke(this, new CellEventArgs(cell));
        }

        internal void OnCellUnloaded(GridViewCell cell)
        {
            CellUnloaded?.Invoke(this, new CellEventArgs(cell));
        }

        internal void ActivateRow(GridViewRow row)
        {
            if (row != null)
                RowActivated?.Invoke(this, new RowEventArgs(row));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Without a provider of its own the grid keeps the DataGrid's key handling, which does what the default
            // provider lists; a provider set by the code decides which commands each key runs.
            if (KeyboardCommandProvider.GetType() == typeof(DefaultKeyboardCommandProvider))
            {
                base.OnKeyDown(e);
                return;
            }

            List<ICommand> commands = KeyboardCommandProvider.ProvideCommandsForKey(e.Key)?.ToList();
            if (commands != null && commands.Count > 0)
            {
                foreach (ICommand command in commands)
                {
                    if (command is RoutedCommand routed)
                    {
                        if (routed.CanExecute(null, this))
                            routed.Execute(null, this);
                    }
                    else if (command.CanExecute(null))
                    {
                        command.Execute(null);
                    }
                }

                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            ActivateRow((e.OriginalSource as DependencyObject).ParentOfType<GridViewRow>());
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            var row = e.Row as GridViewRow;
            GridViewCell cell = row?.CellFor(e.Column);
            if (cell != null && cell.IsReadOnly)
            {
                e.Cancel = true;
                return;
            }

            var args = new GridViewBeginningEditRoutedEventArgs(BeginningEditRoutedEvent, cell, row, null);
            RaiseEvent(args);
            if (args.Cancel == true)
                e.Cancel = true;
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (e.Cancel)
                return;
            GridViewCell cell = (e.Row as GridViewRow)?.CellFor(e.Column);
            GridViewEditAction action = e.EditAction == DataGridEditAction.Commit ? GridViewEditAction.Commit : GridViewEditAction.Cancel;
            FrameworkElement editingElement = e.EditingElement;
            object newData = (editingElement as TextBox)?.Text;

            // Ended means the value has reached the item: raise it once the binding has written it back.
            Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new GridViewCellEditEndedEventArgs(CellEditEndedEvent, cell, action, editingElement, newData))), DispatcherPriority.Background);
        }

        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            var column = eventArgs.Column as GridViewColumn;
            SortingState old = column?.SortingState ?? SortingState.None;
            SortingState next = old == SortingState.None ? SortingState.Ascending : old == SortingState.Ascending ? SortingState.Descending : SortingState.None;
            var args = new GridViewSortingEventArgs(SortingRoutedEvent, column, old, next, this);
            RaiseEvent(args);
            eventArgs.Handled = true;
            // A handler that orders the items itself cancels the sort; its NewSortingState stays on the column.
            if (args.Cancel && column != null)
                column.SortingState = args.NewSortingState;
            if (args.Cancel || args.Handled || column == null)
                return;

            // Each sort here replaces all sort descriptors with a single one for the clicked
            // column. Telerik keeps the other columns' sorting and adds this one when Shift is
            // held during the click.
            SortDescriptors.Clear();
            if (args.NewSortingState != SortingState.None)
            {
                SortDescriptors.Add(new ColumnSortDescriptor
                {
                    Column = column,
                    SortDirection = args.NewSortingState == SortingState.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending
                });
            }

            foreach (GridViewColumn other in Columns)
                other.SortingState = other == column ? args.NewSortingState : SortingState.None;
            Sorted?.Invoke(this, new GridViewSortedEventArgs(column));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (revertingSelection)
            {
                base.OnSelectionChanged(e);
                return;
            }

            var changing = new SelectionChangingEventArgs(SelectionChangingEvent, e.RemovedItems, e.AddedItems);
            RaiseEvent(changing);
            if (changing.Cancel)
            {
                // Put the selection back as it was.
                base.OnSelectionChanged(e);
                revertingSelection = true;
                ChangeBaseSelection(e.RemovedItems, e.AddedItems);
                revertingSelection = false;
                return;
            }

            base.OnSelectionChanged(e);
            bool wasSyncing = syncingSelection;
            syncingSelection = true;
            foreach (object removed in e.RemovedItems)
                SelectedItems.Remove(removed);
            foreach (object added in e.AddedItems)
            {
                if (!SelectedItems.Contains(added))
                    SelectedItems.Add(added);
            }

            syncingSelection = wasSyncing;
            RaiseEvent(new SelectionChangeEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }

        private bool syncingSelection;

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (syncingSelection)
                return;
            syncingSelection = true;
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (SelectionMode == DataGridSelectionMode.Single)
                    SelectedItem = SelectedItems.LastOrDefault();
                else
                {
                    base.SelectedItems.Clear();
                    ChangeBaseSelection(SelectedItems.ToList(), new object[0]);
                }
            }
            else
            {
                ChangeBaseSelection(e.NewItems ?? new object[0], e.OldItems ?? new object[0]);
            }

            syncingSelection = false;
        }

        /// <summary>Selects and unselects row items; a single-selection grid keeps only the last one selected.</summary>
        private void ChangeBaseSelection(IList select, IList unselect)
        {
            if (SelectionMode == DataGridSelectionMode.Single)
            {
                if (select.Count > 0)
                    SelectedItem = select[select.Count - 1];
                else if (unselect.Contains(SelectedItem))
                    SelectedItem = null;
                return;
            }

            foreach (object item in unselect)
                base.SelectedItems.Remove(item);
            foreach (object item in select)
            {
                if (!base.SelectedItems.Contains(item))
                    base.SelectedItems.Add(item);
            }
        }

        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);
            // The args carry no cells in this stub, so a handler here has only SelectedCells to
            // look at. Telerik's args list the added and removed cells.
            SelectedCellsChanged?.Invoke(this, new GridViewSelectedCellsChangedEventArgs());
        }

        protected override void OnColumnReordered(DataGridColumnEventArgs e)
        {
            base.OnColumnReordered(e);
            RaiseEvent(new GridViewColumnEventArgs(ColumnReorderedEvent, e.Column as GridViewColumn));
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            ApplyGrouping();
            ApplySortDescriptors();
            ApplyFilter();
            dataLoadedTimer.Start();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Reset)
                dataLoadedTimer.Start();
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                base.Columns.Clear();
                foreach (GridViewColumn column in Columns)
                    AddColumn(column);
                return;
            }

            if (e.OldItems != null)
            {
                foreach (GridViewColumn column in e.OldItems)
                {
                    base.Columns.Remove(column);
                    WidthDescriptor.RemoveValueChanged(column, OnColumnWidthChanged);
                }
            }

            if (e.NewItems != null)
            {
                foreach (GridViewColumn column in e.NewItems)
                    AddColumn(column);
            }
        }

        private static readonly DependencyPropertyDescriptor WidthDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.WidthProperty, typeof(DataGridColumn));

        private void AddColumn(GridViewColumn column)
        {
            base.Columns.Add(column);
            WidthDescriptor.AddValueChanged(column, OnColumnWidthChanged);
        }

        private void OnColumnWidthChanged(object sender, EventArgs e)
        {
            var column = (GridViewColumn)sender;
            RaiseEvent(new ColumnWidthChangedEventArgs(ColumnWidthChangedEvent, column, column.Width));
        }

        private void OnGroupDescriptorsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            GroupingEventAction action = e.Action == NotifyCollectionChangedAction.Add ? GroupingEventAction.New
                : e.Action == NotifyCollectionChangedAction.Move ? GroupingEventAction.Move : GroupingEventAction.Remove;
            var descriptor = (e.NewItems ?? e.OldItems)?.Cast<IGroupDescriptor>().FirstOrDefault();
            var grouping = new GridViewGroupingEventArgs(action, descriptor);
            Grouping?.Invoke(this, grouping);
            if (grouping.Cancel && action == GroupingEventAction.New && descriptor != null)
            {
                // A cancelled new grouping is taken out again once this change notification is over.
                Dispatcher.BeginInvoke(new Action(() => GroupDescriptors.Remove(descriptor)));
                return;
            }

            ApplyGrouping();
            Grouped?.Invoke(this, new GridViewGroupedEventArgs(action, descriptor));
        }

        private void ApplyGrouping()
        {
            Items.GroupDescriptions.Clear();
            foreach (GroupDescriptorBase descriptor in GroupDescriptors.OfType<GroupDescriptorBase>())
                Items.GroupDescriptions.Add(descriptor.CreateGroupDescription());
            if (GroupDescriptors.Count > 0 && GroupStyle.Count == 0)
                GroupStyle.Add(CreateGroupStyle());
        }

        /// <summary>Each group is an expander headed by its name; expanding or collapsing asks GroupRowIsExpandedChanging.</summary>
        private GroupStyle CreateGroupStyle()
        {
            var expander = new FrameworkElementFactory(typeof(Expander));
            expander.SetValue(Expander.IsExpandedProperty, true);
            expander.SetBinding(HeaderedContentControl.HeaderProperty, new System.Windows.Data.Binding("Name"));
            expander.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var template = new ControlTemplate(typeof(GroupItem)) { VisualTree = expander };
            var container = new Style(typeof(GroupItem));
            container.Setters.Add(new Setter(Control.TemplateProperty, template));
            AddHandler(Expander.ExpandedEvent, new RoutedEventHandler(OnGroupExpanderToggled));
            AddHandler(Expander.CollapsedEvent, new RoutedEventHandler(OnGroupExpanderToggled));
            return new GroupStyle { ContainerStyle = container };
        }

        private bool revertingExpander;

        private void OnGroupExpanderToggled(object sender, RoutedEventArgs e)
        {
            if (revertingExpander || !(e.OriginalSource is Expander expander) || !(expander.DataContext is System.Windows.Data.CollectionViewGroup))
                return;
            // The args are built empty in this stub. Telerik's carry the group row whose expander
            // is being toggled.
            var args = new GroupRowCancelEventArgs();
            GroupRowIsExpandedChanging?.Invoke(this, args);
            if (args.Cancel)
            {
                revertingExpander = true;
                expander.IsExpanded = !expander.IsExpanded;
                revertingExpander = false;
            }
        }

        private void ApplyFilter()
        {
            if (FilterDescriptors.Count == 0)
                Items.Filter = null;
            else
                Items.Filter = item => FilterDescriptors.All(f => f.Matches(item));
            Filtered?.Invoke(this, new GridViewFilteredEventArgs());
        }

        private void ApplySortDescriptors()
        {
            Items.SortDescriptions.Clear();
            foreach (GridViewColumn column in Columns)
                column.SortDirection = null;
            foreach (ISortDescriptor descriptor in SortDescriptors)
            {
                string member = (descriptor as ColumnSortDescriptor)?.Column?.MemberPath;
                if (!string.IsNullOrEmpty(member))
                    Items.SortDescriptions.Add(new SortDescription(member, descriptor.SortDirection));
                if (descriptor is ColumnSortDescriptor sorted && sorted.Column != null)
                    sorted.Column.SortDirection = descriptor.SortDirection;
            }
        }

        private void MoveCurrent(int step)
        {
            int index = CurrentItem == null ? -1 : Items.IndexOf(CurrentItem);
            int next = Math.Max(0, Math.Min(Items.Count - 1, index + step));
            if (next < 0 || next >= Items.Count)
                return;
            CurrentItem = Items[next];
            SelectedItem = Items[next];
            ScrollIntoView(Items[next]);
        }

        /// <summary>Pastes tab-separated clipboard text into the editable columns from the current cell on, row by row.</summary>
        private void Paste()
        {
            if (!Clipboard.ContainsText())
                return;
            string[] lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            int rowIndex = CurrentItem == null ? 0 : Items.IndexOf(CurrentItem);
            List<GridViewColumn> ordered = Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
            int firstColumn = Math.Max(0, CurrentColumn is GridViewColumn current ? ordered.IndexOf(current) : 0);
            bool changed = false;
            foreach (string line in lines)
            {
                if (rowIndex < 0 || rowIndex >= Items.Count)
                    break;
                object item = Items[rowIndex++];
                string[] values = line.Split('\t');
                for (int i = 0; i < values.Length && firstColumn + i < ordered.Count; i++)
                {
                    GridViewColumn column = ordered[firstColumn + i];
                    if (column.IsReadOnly || IsReadOnly)
                        continue;
                    changed |= SetMember(item, column.MemberPath, values[i]);
                }
            }

            if (changed)
            {
                Items.Refresh();
                RaiseEvent(new RadRoutedEventArgs(PastedEvent, this));
            }
        }

        private static bool SetMember(object item, string path, string text)
        {
            if (item == null || string.IsNullOrEmpty(path) || path.Contains('.'))
                return false;
            PropertyInfo property = item.GetType().GetProperty(path);
            if (property == null || !property.CanWrite)
                return false;
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            try
            {
                object value = string.IsNullOrEmpty(text) && !type.IsValueType ? null : Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
                property.SetValue(item, value);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return false;
            }
        }
    }

    /// <summary>A row of the grid; its cells are GridViewCells.</summary>
    public class GridViewRow : RadRowItem
    {
        private static readonly ControlTemplate RowTemplate = CreateRowTemplate();

        public GridViewRow()
        {
            // Set locally so that it wins over the DataGridRow theme style's template.
            Template = RowTemplate;
        }

        private static ControlTemplate CreateRowTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(GridViewCellsPresenter)));
            var template = new ControlTemplate(typeof(GridViewRow)) { VisualTree = border };
            template.Seal();
            return template;
        }

        /// <summary>The grid the row is in.</summary>
        public GridViewDataControl GridViewDataControl => this.ParentOfType<GridViewDataControl>();

        public int Index => GetIndex();

        public IList<GridViewCell> Cells => this.ChildrenOfType<GridViewCell>().ToList();

        internal GridViewCell CellFor(DataGridColumn column)
        {
            return Cells.FirstOrDefault(c => c.Column == column);
        }
    }

    /// <summary>Makes the row's cells GridViewCells.</summary>
    public class GridViewCellsPresenter : DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewCell();
        }
    }

    public class GridViewCellBase : DataGridCell
    {
    }

    /// <summary>A cell of the grid: its column, its row's item, whether it may be edited, and commit of its edit.</summary>
    public class GridViewCell : GridViewCellBase
    {
        public static readonly new DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(GridViewCell), new PropertyMetadata(false));

        /// <summary>A read-only cell does not start editing (set per cell, e.g. from the row item through a style).</summary>
        public new bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public GridViewCell()
        {
            Loaded += (s, e) => ParentDataControl?.OnCellLoaded(this);
            Unloaded += (s, e) => ParentDataControl?.OnCellUnloaded(this);
        }

        public new GridViewColumn Column => base.Column as GridViewColumn;

        public object Item => DataContext;

        public bool IsInEditMode => IsEditing;

        public GridViewDataControl ParentDataControl => this.ParentOfType<GridViewDataControl>();

        public void CommitEdit()
        {
            ParentDataControl?.CommitEdit(DataGridEditingUnit.Cell, true);
        }
    }

    public class GridViewDataCell : GridViewCell
    {
    }
}
