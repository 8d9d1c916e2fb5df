// Stand-in for Telerik UI for WPF: the list controls (Telerik.Windows.Controls) - RadListBox, RadComboBox,
// RadTreeView, RadTabControl and their items - built on WPF's ListBox, ComboBox, TreeView and TabControl.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>Args of a selection about to change; Cancel (or Handled) keeps the old selection.</summary>
    public class SelectionChangingEventArgs : RoutedEventArgs
    {
        public SelectionChangingEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }

        public bool Cancel { get; set; }
    }

    public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
    {
        public RadSelectionChangedEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent, removedItems, addedItems)
        {
        }
    }

    public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);

    public class RadListBox : ListBox
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy), typeof(bool), typeof(RadListBox), new PropertyMetadata(false));

        public static readonly DependencyProperty IsScrollIntoViewEnabledProperty = DependencyProperty.Register(
            nameof(IsScrollIntoViewEnabled), typeof(bool), typeof(RadListBox), new PropertyMetadata(true));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>Whether the selected item is scrolled into view when the selection changes.</summary>
        public bool IsScrollIntoViewEnabled
        {
            get { return (bool)GetValue(IsScrollIntoViewEnabledProperty); }
            set { SetValue(IsScrollIntoViewEnabledProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (IsScrollIntoViewEnabled && SelectedItem != null)
                ScrollIntoView(SelectedItem);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadListBoxItem;
        }
    }

    public class RadListBoxItem : ListBoxItem
    {
    }

    public class RadComboBox : ComboBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadComboBoxItem;
        }
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    public class RadTreeViewItemPreparedEventArgs : RadRoutedEventArgs
    {
        public RadTreeViewItemPreparedEventArgs(RoutedEvent routedEvent, RadTreeViewItem preparedItem) : base(routedEvent, preparedItem)
        {
            PreparedItem = preparedItem;
        }

        public RadTreeViewItem PreparedItem { get; }
    }

    /// <summary>
    /// A TreeView whose selection can be set, whose items are found by a path of their texts (PathSeparator between
    /// levels, the text read through TextSearch.TextPath), and which asks for children on demand (LoadOnDemand).
    /// </summary>
    public class RadTreeView : TreeView
    {
        public static readonly DependencyProperty IsLoadOnDemandEnabledProperty = DependencyProperty.Register(
            nameof(IsLoadOnDemandEnabled), typeof(bool), typeof(RadTreeView), new PropertyMetadata(false));

        public static readonly DependencyProperty PathSeparatorProperty = DependencyProperty.Register(
            nameof(PathSeparator), typeof(string), typeof(RadTreeView), new PropertyMetadata("\\"));

        public static readonly RoutedEvent LoadOnDemandEvent = EventManager.RegisterRoutedEvent(
            "LoadOnDemand", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent ItemPreparedEvent = EventManager.RegisterRoutedEvent(
            "ItemPrepared", RoutingStrategy.Bubble, typeof(EventHandler<RadTreeViewItemPreparedEventArgs>), typeof(RadTreeView));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent ExpandedEvent = EventManager.RegisterRoutedEvent(
            "Expanded", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent CollapsedEvent = EventManager.RegisterRoutedEvent(
            "Collapsed", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public RadTreeView()
        {
            AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(OnItemExpanded));
            AddHandler(TreeViewItem.CollapsedEvent, new RoutedEventHandler((s, e) => RaiseEvent(new RadRoutedEventArgs(CollapsedEvent, e.OriginalSource))));
        }

        public bool IsLoadOnDemandEnabled
        {
            get { return (bool)GetValue(IsLoadOnDemandEnabledProperty); }
            set { SetValue(IsLoadOnDemandEnabledProperty, value); }
        }

        public string PathSeparator
        {
            get { return (string)GetValue(PathSeparatorProperty); }
            set { SetValue(PathSeparatorProperty, value); }
        }

        public bool AutoScrollToSelectedItem { get; set; }

        public event RadRoutedEventHandler LoadOnDemand
        {
            add { AddHandler(LoadOnDemandEvent, value); }
            remove { RemoveHandler(LoadOnDemandEvent, value); }
        }

        public event EventHandler<RadTreeViewItemPreparedEventArgs> ItemPrepared
        {
            add { AddHandler(ItemPreparedEvent, value); }
            remove { RemoveHandler(ItemPreparedEvent, value); }
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event RadRoutedEventHandler Expanded
        {
            add { AddHandler(ExpandedEvent, value); }
            remove { RemoveHandler(ExpandedEvent, value); }
        }

        public event RadRoutedEventHandler Collapsed
        {
            add { AddHandler(CollapsedEvent, value); }
            remove { RemoveHandler(CollapsedEvent, value); }
        }

        /// <summary>The selected item; setting it selects the item's container once that has been generated.</summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            // Setting an item whose container has not been generated yet, because it sits under a
            // collapsed parent or was virtualized away, does nothing in this stub. Setting null
            // clears the selection only when the selected item's container is found. Telerik's
            // RadTreeView instead takes the data item itself as SelectedItem, whether or not its
            // container exists.
            set
            {
                if (value == null)
                {
                    if (SelectedContainer != null)
                        SelectedContainer.IsSelected = false;
                    return;
                }

                RadTreeViewItem container = ContainerFromItemRecursive(value);
                if (container != null)
                    container.IsSelected = true;
            }
        }

        public RadTreeViewItem SelectedContainer => ContainerFromItemRecursive(base.SelectedItem);

        public RadTreeViewItem ContainerFromItemRecursive(object item)
        {
            return item == null ? null : FindContainer(this, item);
        }

        private static RadTreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is RadTreeViewItem direct)
                return direct;
            foreach (object child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is RadTreeViewItem container)
                {
                    RadTreeViewItem found = FindContainer(container, item);
                    if (found != null)
                        return found;
                }
            }

            return null;
        }

        /// <summary>Expands every item, generating the containers level by level.</summary>
        public void ExpandAll()
        {
            ExpandAll(this);
        }

        private static void ExpandAll(ItemsControl parent)
        {
            parent.UpdateLayout();
            foreach (object child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is RadTreeViewItem container)
                {
                    container.IsExpanded = true;
                    ExpandAll(container);
                }
            }
        }

        /// <summary>The container of the item at the path, or null.</summary>
        public RadTreeViewItem GetItemByPath(string path)
        {
            return WalkPath(path, false);
        }

        public void SelectItemByPath(string path)
        {
            RadTreeViewItem container = WalkPath(path, true);
            if (container != null)
                container.IsSelected = true;
        }

        public void BringPathIntoView(string path)
        {
            WalkPath(path, true)?.BringIntoView();
        }

        /// <summary>Follows the path level by level, expanding each container passed (so its children are generated).</summary>
        private RadTreeViewItem WalkPath(string path, bool expandLast)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string[] parts = path.Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            ItemsControl level = this;
            RadTreeViewItem container = null;
            for (int i = 0; i < parts.Length; i++)
            {
                container = null;
                level.UpdateLayout();
                foreach (object child in level.Items)
                {
                    if (string.Equals(TextOf(child), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        container = level.ItemContainerGenerator.ContainerFromItem(child) as RadTreeViewItem;
                        break;
                    }
                }

                if (container == null)
                    return null;
                if (i < parts.Length - 1 || expandLast)
                    container.IsExpanded = true;
                level = container;
            }

            return container;
        }

        private string TextOf(object item)
        {
            string textPath = TextSearch.GetTextPath(this) ?? DisplayMemberPath;
            if (!string.IsNullOrEmpty(textPath) && item != null)
            {
                PropertyInfo property = item.GetType().GetProperty(textPath);
                if (property != null)
                    return property.GetValue(item)?.ToString();
            }

            return item?.ToString();
        }

        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RadRoutedEventArgs(ExpandedEvent, e.OriginalSource));
            if (e.OriginalSource is RadTreeViewItem item && item.IsLoadOnDemandEnabled && IsLoadOnDemandEnabled)
                item.RaiseEvent(new RadRoutedEventArgs(LoadOnDemandEvent, item));
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            IList removed = e.OldValue == null ? new List<object>() : new List<object> { e.OldValue };
            IList added = e.NewValue == null ? new List<object>() : new List<object> { e.NewValue };
            RaiseEvent(new RadSelectionChangedEventArgs(SelectionChangedEvent, removed, added));
            if (AutoScrollToSelectedItem)
                SelectedContainer?.BringIntoView();
        }

        internal void OnItemPrepared(RadTreeViewItem item)
        {
            item.IsLoadOnDemandEnabled = IsLoadOnDemandEnabled;
            RaiseEvent(new RadTreeViewItemPreparedEventArgs(ItemPreparedEvent, item));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            OnItemPrepared((RadTreeViewItem)element);
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IsLoadOnDemandEnabledProperty = DependencyProperty.Register(
            nameof(IsLoadOnDemandEnabled), typeof(bool), typeof(RadTreeViewItem), new PropertyMetadata(false));

        /// <summary>
        /// DefaultImageSrc and ExpandedImageSrc are only stored in this stub, and no template here
        /// shows them. Telerik's RadTreeViewItem draws the image beside the header and switches to
        /// ExpandedImageSrc while the item is expanded.
        /// </summary>
        public static readonly DependencyProperty DefaultImageSrcProperty = DependencyProperty.Register(
            nameof(DefaultImageSrc), typeof(object), typeof(RadTreeViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty ExpandedImageSrcProperty = DependencyProperty.Register(
            nameof(ExpandedImageSrc), typeof(object), typeof(RadTreeViewItem), new PropertyMetadata(null));

        /// <summary>The image shown beside the item (an ImageSource or its URI).</summary>
        public object DefaultImageSrc
        {
            get { return GetValue(DefaultImageSrcProperty); }
            set { SetValue(DefaultImageSrcProperty, value); }
        }

        /// <summary>The image shown beside the item while it is expanded.</summary>
        public object ExpandedImageSrc
        {
            get { return GetValue(ExpandedImageSrcProperty); }
            set { SetValue(ExpandedImageSrcProperty, value); }
        }

        /// <summary>
        /// In this stub the flag only decides whether expanding the item raises LoadOnDemand. WPF's
        /// TreeViewItem template still hides the expander of an item with no children, so the user
        /// cannot expand such an item. Telerik shows the expander on every load-on-demand item
        /// until its children have loaded.
        /// </summary>
        public bool IsLoadOnDemandEnabled
        {
            get { return (bool)GetValue(IsLoadOnDemandEnabledProperty); }
            set { SetValue(IsLoadOnDemandEnabledProperty, value); }
        }

        /// <summary>The data item this container shows.</summary>
        public object Item
        {
            get
            {
                object item = ParentItemsControl?.ItemContainerGenerator.ItemFromContainer(this);
                return item == null || item == DependencyProperty.UnsetValue ? DataContext : item;
            }
        }

        /// <summary>The depth of the item: 0 for a root item.</summary>
        public int Level
        {
            get
            {
                int level = 0;
                for (ItemsControl parent = ParentItemsControl; parent is RadTreeViewItem item; parent = item.ParentItemsControl)
                    level++;
                return level;
            }
        }

        private RadTreeView ParentTreeView => this.ParentOfType<RadTreeView>();

        private ItemsControl ParentItemsControl => ItemsControl.ItemsControlFromItemContainer(this);

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ParentTreeView?.OnItemPrepared((RadTreeViewItem)element);
        }
    }

    /// <summary>A TabControl whose SelectionChanged carries RadSelectionChangedEventArgs.</summary>
    public class RadTabControl : TabControl
    {
        public static readonly new RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(RadSelectionChangedEventHandler), typeof(RadTabControl));

        public new event RadSelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RaiseEvent(new RadSelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTabItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTabItem;
        }
    }

    public class RadTabItem : TabItem
    {
    }
}

namespace Telerik.Windows.Controls.Primitives
{
    /// <summary>Base of the Rad list controls the code talks to as one type.</summary>
    public class ListControl : System.Windows.Controls.Primitives.Selector
    {
    }
}
