/*
 * Edits toolbar options through a view model that serves as the page's data context, and the host
 * calls Populate to load it and SaveSettings to store it. List and combo selections are copied
 * into that view model. A color combo picks one of seven toolbar colors held on
 * HeliumGlobal.Instance and loads it into the color picker. Later picker edits are written back to
 * that same slot, and a flag stops the load itself from being written back. A preset combo swaps
 * the picker's palette.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Features.Settings;
using Helium.Models;
using Helium.App.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Views.Options {
    public partial class OptionsToolbarPage : Page {
        /// <summary>
        /// Created along with the page, so Populate, SaveSettings and the markup bindings all work
        /// on this one instance.
        /// </summary>
        readonly OptionsToolbarVm _vm = new OptionsToolbarVm();

        public OptionsToolbarPage() {
            InitializeComponent();

            // Bindings in the markup resolve against this view model.
            DataContext = _vm;
        }

        public void Populate() {
            _vm.Populate();
        }

        public void SaveSettings() {
            _vm.SaveSettings();
        }

        private void ItemsControlSelector_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            _vm.SelectedToolbarItem = (ToolbarItem)SelectedListbox.SelectedItem;
        }

        private void ComboBoxAvailable_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            _vm.SelectedAvailableToolbarItem = (ToolbarItem)ComboBoxAvailable.SelectedItem;
        }


        // Only for the colorwheel
        bool _blockEvent { get; set; }
        private void ColorComboBoxColor_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Set before the picker is changed, so a color change raised during this load is
            // skipped by ColorPicker_OnSelectedColorChanged instead of being stored back.
            _blockEvent = true;
            // Each index maps to a color slot in a fixed order, so index 3 loads GreyToolbarColor,
            // and an index outside 0 to 6 leaves the picker unchanged.
            switch (ComboBoxColor.SelectedIndex) {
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
            }

            _blockEvent = false;
        }

        private void ColorPicker_OnSelectedColorChanged(object sender, EventArgs e) {
            // Skips changes that come from the color combo loading a stored color.
            if (_blockEvent) return;

            // Uses the same index order as the load, so an edit made while index 5 is selected
            // replaces RedToolbarColor, and an index outside 0 to 6 stores nothing.
            switch (ComboBoxColor.SelectedIndex) {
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
            }
        }

        private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var comboBox = sender as RadComboBox;
            // Ignores a sender that is not a RadComboBox and a selection that is not a
            // ColorPreset.
            if (comboBox == null || !(comboBox.SelectedItem is ColorPreset)) return;
            var p = (ColorPreset) comboBox.SelectedItem;
            // The palette is assigned only when the chosen preset differs from the current one.
            if (p != colorPicker.MainPalette) {
                colorPicker.MainPalette = (ColorPreset) comboBox.SelectedItem;
            }
        }
    }
}
