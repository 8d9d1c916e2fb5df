/*
 * Runs the toolbar options page, whose data context is an OptionsToolbarVm that holds its item
 * lists, loads them in Populate and stores them in SaveSettings. Two nav buttons switch between
 * the commands and actions panels, and list and combo selections are passed straight to the view
 * model. The colour combo picks one of 21 named toolbar colours on HeliumGlobal.Instance and loads
 * it into the colour picker, with BlockEvent raised meanwhile so the picker's change handler does
 * not write it back. Edits the user then makes in the picker are written to the colour slot that
 * matches the combo index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Toolbar
{
    public partial class OptionsToolbarPage : Page, IOptionsPage
    {
        /// <summary>
        /// Created with the page and set as DataContext, so Populate and SaveSettings reach the
        /// same instance the XAML bindings use.
        /// </summary>
        private readonly OptionsToolbarVm _vm = new OptionsToolbarVm();

        public OptionsToolbarPage()
        {
            InitializeComponent();

            // Both nav buttons share one handler, which works out which panel to show from the
            // sender.
            CommandsButton.OnSelected = NavButtonSelected;
            ActionsButton.OnSelected = NavButtonSelected;

            DataContext = _vm;
        }

        /// <summary>
        /// Keeps the two nav buttons mutually exclusive: both are cleared first, then only the
        /// sender is selected and its panel shown.
        /// </summary>
        private void NavButtonSelected(object sender, EventArgs args)
        {
            CommandsButton.IsSelected = false;
            ActionsButton.IsSelected = false;

            var button = sender as UserControls.NavLinkButtonUserControl;

            // If the sender is not a NavLinkButtonUserControl, both buttons stay deselected and
            // the panel visibility is left as it was.
            if (button != null)
            {
                button.IsSelected = true;

                // Exactly one panel is visible after a valid click: clicking the actions button
                // gives Commands Collapsed and Actions Visible.
                CommandsContainer.Visibility = button == CommandsButton ? Visibility.Visible : Visibility.Collapsed;
                ActionsContainer.Visibility = button == ActionsButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void Populate()
        {
            _vm.Populate();
        }

        public void SaveSettings()
        {
            _vm.SaveSettings();
        }

        private void ItemsControlSelector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Direct cast, so the listbox's items must be ToolbarItem; when the selection is
            // cleared, SelectedItem is null and the view model gets null.
            _vm.SelectedToolbarItem = (ToolbarItem)SelectedListbox.SelectedItem;
        }

        private void ComboBoxAvailable_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule as the selected list: the combo's items must be ToolbarItem, and a cleared
            // selection gives null.
            _vm.SelectedAvailableToolbarItem = (ToolbarItem)ComboBoxAvailable.SelectedItem;
        }

        /// <summary>
        /// Raised only while ColorComboBoxColor_OnSelectedChanged loads a stored colour into the
        /// picker, so ColorPicker_OnSelectedColorChanged ignores that change instead of writing it
        /// back to HeliumGlobal.
        /// </summary>
        private bool BlockEvent { get; set; }

        public string SearchContents { get; set; }

        /// <summary>
        /// Copies the stored colour for the chosen combo index into the picker. For example, index
        /// 8 loads DarkBlueToolbarColor, and later picker edits then go back to
        /// DarkBlueToolbarColor.
        /// </summary>
        private void ColorComboBoxColor_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Must be set before the picker is assigned: if the picker raises its change event
            // during the assignment, the handler returns early rather than saving the colour it
            // was just given.
            BlockEvent = true;

            // The index order (base colours 0–6, dark 7–13, light 14–20) must match
            // ColorPicker_OnSelectedColorChanged exactly, or a colour would load from one slot and
            // save to another.
            switch (ComboBoxColor.SelectedIndex)
            {
                case 0:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.AquaToolbarColor;
                    break;
                case 1:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.BlueToolbarColor;
                    break;
                case 2:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.GreenToolbarColor;
                    break;
                case 3:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.GreyToolbarColor;
                    break;
                case 4:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.PinkToolbarColor;
                    break;
                case 5:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.RedToolbarColor;
                    break;
                case 6:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.YellowToolbarColor;
                    break;
                case 7:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.DarkAquaToolbarColor;
                    break;
                case 8:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.DarkBlueToolbarColor;
                    break;
                case 9:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.DarkGreenToolbarColor;
                    break;
                case 10:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.DarkGreyToolbarColor;
                    break;
                case 11:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.DarkPinkToolbarColor;
                    break;
                case 12:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.DarkRedToolbarColor;
                    break;
                case 13:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.DarkYellowToolbarColor;
                    break;
                case 14:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.LightAquaToolbarColor;
                    break;
                case 15:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.LightBlueToolbarColor;
                    break;
                case 16:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.LightGreenToolbarColor;
                    break;
                case 17:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.LightGreyToolbarColor;
                    break;
                case 18:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.LightPinkToolbarColor;
                    break;
                case 19:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.LightRedToolbarColor;
                    break;
                case 20:
                    colorPicker.SelectedColor = HeliumGlobal.Instance.LightYellowToolbarColor;
                    break;
                // No selection (-1) or any index beyond 20 leaves the picker's current colour in
                // place.
                default:
                    colorPicker.SelectedColor = colorPicker.SelectedColor;
                    break;
            }

            // Cleared only after the switch, so from now on, changes made in the picker by the
            // user are saved.
            BlockEvent = false;
        }

        /// <summary>
        /// Saves the picker's colour into the HeliumGlobal slot named by the combo's current index.
        /// </summary>
        private void ColorPicker_OnSelectedColorChanged(object sender, EventArgs e)
        {
            if (BlockEvent) 
                return;

            // No default case: with no selection or an index above 20, the edited colour is not
            // stored anywhere.
            switch (ComboBoxColor.SelectedIndex)
            {
                case 0:
                    HeliumGlobal.Instance.AquaToolbarColor = colorPicker.SelectedColor;
                    break;
                case 1:
                    HeliumGlobal.Instance.BlueToolbarColor = colorPicker.SelectedColor;
                    break;
                case 2:
                    HeliumGlobal.Instance.GreenToolbarColor = colorPicker.SelectedColor;
                    break;
                case 3:
                    HeliumGlobal.Instance.GreyToolbarColor = colorPicker.SelectedColor;
                    break;
                case 4:
                    HeliumGlobal.Instance.PinkToolbarColor = colorPicker.SelectedColor;
                    break;
                case 5:
                    HeliumGlobal.Instance.RedToolbarColor = colorPicker.SelectedColor;
                    break;
                case 6:
                    HeliumGlobal.Instance.YellowToolbarColor = colorPicker.SelectedColor;
                    break;
                case 7:
                    HeliumGlobal.Instance.DarkAquaToolbarColor = colorPicker.SelectedColor;
                    break;
                case 8:
                    HeliumGlobal.Instance.DarkBlueToolbarColor = colorPicker.SelectedColor;
                    break;
                case 9:
                    HeliumGlobal.Instance.DarkGreenToolbarColor = colorPicker.SelectedColor;
                    break;
                case 10:
                    HeliumGlobal.Instance.DarkGreyToolbarColor = colorPicker.SelectedColor;
                    break;
                case 11:
                    HeliumGlobal.Instance.DarkPinkToolbarColor = colorPicker.SelectedColor;
                    break;
                case 12:
                    HeliumGlobal.Instance.DarkRedToolbarColor = colorPicker.SelectedColor;
                    break;
                case 13:
                    HeliumGlobal.Instance.DarkYellowToolbarColor = colorPicker.SelectedColor;
                    break;
                case 14:
                    HeliumGlobal.Instance.LightAquaToolbarColor = colorPicker.SelectedColor;
                    break;
                case 15:
                    HeliumGlobal.Instance.LightBlueToolbarColor = colorPicker.SelectedColor;
                    break;
                case 16:
                    HeliumGlobal.Instance.LightGreenToolbarColor = colorPicker.SelectedColor;
                    break;
                case 17:
                    HeliumGlobal.Instance.LightGreyToolbarColor = colorPicker.SelectedColor;
                    break;
                case 18:
                    HeliumGlobal.Instance.LightPinkToolbarColor = colorPicker.SelectedColor;
                    break;
                case 19:
                    HeliumGlobal.Instance.LightRedToolbarColor = colorPicker.SelectedColor;
                    break;
                case 20:
                    HeliumGlobal.Instance.LightYellowToolbarColor = colorPicker.SelectedColor;
                    break;
            }
        }

        /// <summary>
        /// Swaps the picker's main palette for the ColorPreset chosen in the sending combo box.
        /// </summary>
        private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = sender as RadComboBox;

            var preset = (ColorPreset)box.SelectedItem;

            // Assigns only when the chosen preset differs from the current palette, so picking the
            // same preset again does not set it a second time.
            if (box != null && preset != colorPicker.MainPalette)
            {
                colorPicker.MainPalette = (ColorPreset)box.SelectedItem;
            }
        }
    }
}
