// Stand-in for Telerik UI for WPF: RadButton, RadRadioButton, RadPathButton and RadDropDownButton
// (Telerik.Windows.Controls), built on WPF's Button and RadioButton; the drop-down opens its content in a Popup.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(
            nameof(Theme), typeof(Theme), typeof(RadButton), new PropertyMetadata(null));

        public Theme Theme
        {
            get { return (Theme)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }
    }

    public class RadRadioButton : RadioButton
    {
    }

    public class RadPathButton : RadButton
    {
    }

    /// <summary>A button that shows DropDownContent in a popup below it when clicked.</summary>
    public class RadDropDownButton : Button
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            nameof(DropDownContent), typeof(object), typeof(RadDropDownButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(RadDropDownButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public static readonly RoutedEvent DropDownOpeningEvent = EventManager.RegisterRoutedEvent(
            "DropDownOpening", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadDropDownButton));

        public static readonly RoutedEvent DropDownOpenedEvent = EventManager.RegisterRoutedEvent(
            "DropDownOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadDropDownButton));

        public static readonly RoutedEvent DropDownClosedEvent = EventManager.RegisterRoutedEvent(
            "DropDownClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadDropDownButton));

        private Popup popup;

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public event RoutedEventHandler DropDownOpening
        {
            add { AddHandler(DropDownOpeningEvent, value); }
            remove { RemoveHandler(DropDownOpeningEvent, value); }
        }

        public event RoutedEventHandler DropDownOpened
        {
            add { AddHandler(DropDownOpenedEvent, value); }
            remove { RemoveHandler(DropDownOpenedEvent, value); }
        }

        public event RoutedEventHandler DropDownClosed
        {
            add { AddHandler(DropDownClosedEvent, value); }
            remove { RemoveHandler(DropDownClosedEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            IsOpen = !IsOpen;
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadDropDownButton)d;
            if ((bool)e.NewValue)
                button.Open();
            else
                button.CloseDropDown();
        }

        private void Open()
        {
            var opening = new RoutedEventArgs(DropDownOpeningEvent, this);
            RaiseEvent(opening);
            if (opening.Handled)
            {
                IsOpen = false;
                return;
            }

            if (DropDownContent is ContextMenu menu)
            {
                // A menu opens as a menu below the button.
                menu.PlacementTarget = this;
                menu.Placement = PlacementMode.Bottom;
                menu.Closed -= OnMenuClosed;
                menu.Closed += OnMenuClosed;
                menu.IsOpen = true;
                RaiseEvent(new RoutedEventArgs(DropDownOpenedEvent, this));
                return;
            }

            if (popup == null)
            {
                // The drop-down always opens below the button, as this stub has no placement
                // setting; Telerik's RadDropDownButton takes the placement from its
                // DropDownPlacement property.
                popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
                popup.Closed += (s, e) => IsOpen = false;
            }

            popup.Child = DropDownContent as UIElement ?? new ContentPresenter { Content = DropDownContent };
            popup.IsOpen = true;
            RaiseEvent(new RoutedEventArgs(DropDownOpenedEvent, this));
        }

        private void OnMenuClosed(object sender, RoutedEventArgs e)
        {
            IsOpen = false;
        }

        private void CloseDropDown()
        {
            if (DropDownContent is ContextMenu menu)
            {
                if (menu.IsOpen)
                    menu.IsOpen = false;
                RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, this));
                return;
            }

            if (popup == null || !popup.IsOpen)
                return;
            popup.IsOpen = false;
            popup.Child = null;
            RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, this));
        }
    }
}
