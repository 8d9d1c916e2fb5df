/*
 * Provides a dialog for editing a label record, handing loading and saving to a view model and
 * copying values between the controls and that model through two callbacks. The constructor wires
 * one callback that writes the text and year fields back onto the label and another that fills the
 * web page, sublabel and parent label fields from a downloaded label. Callers await Populate after
 * construction to fill the combo boxes and header. OK saves using the combo boxes' typed text,
 * while Cancel asks the view model to restore its data; both then close the window.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Editing
{
    public partial class EditLabelWindow
    {
        /// <summary>
        /// One instance serves as DataContext and is used by both callbacks, so every handler here
        /// reads and writes the same state.
        /// </summary>
        readonly EditLabelVm _vm = new();

        public EditLabelWindow()
        {
            InitializeComponent();

            Owner = (ContentControl)Application.Current.MainWindow;
            // The view model decides when to run this; it reads the controls directly, so values
            // typed there reach the label only when it is invoked.
            _vm.UpdateModelAction += () =>
            {
                _vm.Label.Profile = BiographyTextBox.Text;
                _vm.ContactInfo = ContactInfoTb.Text;
                // Value is a nullable double, so an empty year box is skipped here; IsInteger keeps
                // the cast from dropping a fraction.
                if (NumericUpDownBorn.Value.HasValue) _vm.Label.Formed = (int)NumericUpDownBorn.Value.Value;
                if (NumericUpDownDied.Value.HasValue) _vm.Label.Disbanded = (int)NumericUpDownDied.Value.Value;
            };

            DataContext = _vm;
            _vm.UpdateDownloadAction += lbl =>
            {
                TextBoxWebPage.Text = lbl.LabelUrl;
                SublabelsTextBox.Text = _vm.Sublabels;
                // An empty parent list leaves the combo box text empty rather than throwing on
                // First.
                ComboBoxParentLabel.Text = _vm.ParentLabels.Any() ? _vm.ParentLabels.First().DisplayName : string.Empty;
            };
        }

        public async Task Populate(int labelId)
        {
            try
            {
                // Any failure while loading or filling controls is swallowed, so the window may
                // stay partly filled.
                await _vm.Populate(labelId);

                ComboBoxParentLabel.ItemsSource = _vm.ParentLabels;
                // ItemsSource is assigned before SelectedItem so the selected item can be found in
                // the list.
                ComboBoxParentLabel.SelectedItem = _vm.SelectedParentLabel;

                ComboBoxCountry.ItemsSource = _vm.Countries;
                ComboBoxCountry.SelectedItem = _vm.SelectedCountry;
                Header = $"{TranslationHelper.GetString("EditLabelWindow", StringCasing.Normal)}: {_vm.Label.LabelName}";
            }
            catch { /* ignored */}
        }

        void ActionButton_OnClick(object sender, RoutedEventArgs e)
        {
            var uri = TextBoxWebPage.Text;
            if (!string.IsNullOrEmpty(uri))
            {
                try
                {
                    // UseShellExecute lets the operating system open the address with its default
                    // handler.
                    Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
                }
                catch
                {
                    MessageBox.Show("Could not open url");
                }
            }         
        }

        async Task StoreChanges()
        {
            // The text is passed rather than the selected items, so a name typed into either combo
            // box reaches the view model.
            await _vm.StoreChanges(ComboBoxCountry.Text, ComboBoxParentLabel.Text);
        }

        async void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The busy indicator stays on while the save is awaited.
            BusyIndicator.IsBusy = true;
            DialogResult = true;
            await StoreChanges();
            Close();
        }

        void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors from restoring are ignored so the window still closes.
                _vm.RestoreData();
            }
            catch { /*ignored*/ }
            Close();
        }
    }
}
