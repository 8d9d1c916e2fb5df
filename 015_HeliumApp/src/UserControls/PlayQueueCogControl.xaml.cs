/*
 * Passes clicks on the PlayQueue cog menu's items on to delegates that the hosting code assigns,
 * so the control holds no column or filter logic itself. The options button opens that menu as a
 * popup anchored to the button that was clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Action-driven cog menu for the PlayQueue view.
    /// Exposes per-action delegates that are invoked from the menu items.
    /// </summary>
    public partial class PlayQueueCogControl : UserControl
    {
        /// <summary>
        /// Any of these actions may be left null, and the matching menu click then does nothing.
        /// </summary>
        public Action SelectColumnsAction { get; set; }
        public Action AutoSizeColumnsAction { get; set; }
        public Action ToggleTrackFilterAction { get; set; }

        public PlayQueueCogControl()
        {
            InitializeComponent();
        }

        private void PqSelectColumns_OnClick(object sender, RadRoutedEventArgs e)
        {
            SelectColumnsAction?.Invoke();
        }
        private void PqAutoSizeRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            AutoSizeColumnsAction?.Invoke();
        }
        private void PqShowTrackFilters_OnClick(object sender, RadRoutedEventArgs e)
        {
            ToggleTrackFilterAction?.Invoke();
        }

        private void OptionsButtonClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button))
                return;

            // The placement target is set before the menu opens so that the popup appears beside
            // the clicked button.
            PqTrackDetailsMenu.PlacementTarget = button;
            PqTrackDetailsMenu.IsOpen = true;
        }
    }
}
