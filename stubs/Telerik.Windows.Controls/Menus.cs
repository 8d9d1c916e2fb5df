// Stand-in for Telerik UI for WPF: RadMenuItem, RadMenuSeparatorItem and RadContextMenu (Telerik.Windows.Controls),
// built on WPF's MenuItem and ContextMenu.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>A MenuItem whose Click, Checked and Unchecked carry RadRoutedEventArgs.</summary>
    public class RadMenuItem : MenuItem
    {
        public static readonly new RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public static readonly new RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent(
            "Checked", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public static readonly new RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent(
            "Unchecked", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public new event RadRoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        public new event RadRoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        /// <summary>
        /// In this stub this is a plain flag: setting it on a RadMenuItem changes nothing on
        /// screen, and only RadMenuSeparatorItem draws a line, through its Header. In Telerik,
        /// setting IsSeparator to true makes the item render as a separator.
        /// </summary>
        public bool IsSeparator { get; set; }

        /// <summary>The menu (context menu or menu bar) the item sits in.</summary>
        public ItemsControl Menu
        {
            get
            {
                ItemsControl owner = ItemsControl.ItemsControlFromItemContainer(this);
                while (owner is MenuItem)
                    owner = ItemsControl.ItemsControlFromItemContainer(owner);
                return owner;
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            RaiseEvent(new RadRoutedEventArgs(CheckedEvent, this));
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            RaiseEvent(new RadRoutedEventArgs(UncheckedEvent, this));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadMenuItem;
        }
    }

    /// <summary>A separator line among menu items.</summary>
    public class RadMenuSeparatorItem : RadMenuItem
    {
        public RadMenuSeparatorItem()
        {
            IsSeparator = true;
            IsEnabled = false;
            Focusable = false;
            Header = new Separator();
        }
    }

    /// <summary>
    /// A ContextMenu attached through RadContextMenu.ContextMenu: it opens on its element or when IsOpen is set, raises
    /// Opening (cancellable through Handled) and ItemClick, and remembers the element under the mouse for GetClickedElement.
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, OnContextMenuChanged));

        public static readonly RoutedEvent OpeningEvent = EventManager.RegisterRoutedEvent(
            "Opening", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        private DependencyObject clickedElement;
        private bool openingRaised;

        static RadContextMenu()
        {
            IsOpenProperty.OverrideMetadata(typeof(RadContextMenu), new FrameworkPropertyMetadata(false, null, CoerceIsOpen));
        }

        public RadContextMenu()
        {
            AddHandler(RadMenuItem.ClickEvent, new RadRoutedEventHandler(OnItemClicked));
        }

        public event RadRoutedEventHandler Opening
        {
            add { AddHandler(OpeningEvent, value); }
            remove { RemoveHandler(OpeningEvent, value); }
        }

        public event RadRoutedEventHandler ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }

        /// <summary>The element the menu is attached to.</summary>
        public UIElement UIElement { get; private set; }

        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        /// <summary>The nearest T at or above the element the mouse was on when the menu opened.</summary>
        public T GetClickedElement<T>() where T : FrameworkElement
        {
            return clickedElement.ParentOfType<T>() ?? clickedElement as T;
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement element))
                return;
            if (e.OldValue is RadContextMenu old)
            {
                element.ContextMenuOpening -= old.OnOwnerContextMenuOpening;
                old.UIElement = null;
            }

            var menu = e.NewValue as RadContextMenu;
            element.ContextMenu = menu;
            if (menu != null)
            {
                menu.UIElement = element;
                element.ContextMenuOpening += menu.OnOwnerContextMenuOpening;
            }
        }

        private void OnOwnerContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            clickedElement = Mouse.DirectlyOver as DependencyObject ?? e.OriginalSource as DependencyObject;
            var args = new RadRoutedEventArgs(OpeningEvent, this);
            RaiseEvent(args);
            if (args.Handled)
                e.Handled = true;
            else
                openingRaised = true;
        }

        /// <summary>IsOpen set in code (e.g. a left click on a cog) raises Opening too, once; a handled Opening keeps the menu shut.</summary>
        private static object CoerceIsOpen(DependencyObject d, object value)
        {
            var menu = (RadContextMenu)d;
            if (!(bool)value || menu.IsOpen)
                return value;
            if (menu.openingRaised)
            {
                menu.openingRaised = false;
                return value;
            }

            menu.clickedElement = Mouse.DirectlyOver as DependencyObject ?? menu.PlacementTarget;
            var args = new RadRoutedEventArgs(OpeningEvent, menu);
            menu.RaiseEvent(args);
            return args.Handled ? false : value;
        }

        private void OnItemClicked(object sender, RadRoutedEventArgs e)
        {
            RaiseEvent(new RadRoutedEventArgs(ItemClickEvent, e.OriginalSource));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadMenuItem;
        }
    }
}
