/*
 * Hosts label editing in WPF, using an EditLabelVm it creates itself as the data context and
 * exposes as ViewModel. Init attaches two callbacks on that view model: one copies the edited
 * profile, contact info and years from the controls into it, the other writes downloaded web page,
 * sublabel and parent label values back into the controls. Populate, StoreChanges, RestoreData and
 * SetFromDownloadData forward to the view model.
 */
using Helium.App.Features.Editing;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using BrateRix.Abstractions.Entities;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Interaction logic for EmbeddedEditLabeUserControl.xaml
    /// </summary>
    public partial class EmbeddedEditLabeUserControl : UserControl
    {
        private readonly EditLabelVm _vm = new();

        public EmbeddedEditLabeUserControl()
        {
            InitializeComponent();
            DataContext = _vm;
        }

        public EditLabelVm ViewModel => _vm;

        /// <summary>
        /// Handlers are added with +=, so each call to Init attaches another copy of both
        /// callbacks.
        /// </summary>
        public void Init()
        {
            // Wire up the view-owned actions
            _vm.UpdateModelAction += () =>
            {
                _vm.Label.Profile = BiographyTextBox.Text;
                _vm.ContactInfo = ContactInfoTb.Text;
                // Both year controls are limited to 0–9999 with no decimals, so casting their
                // values to int keeps the whole year as entered; an empty year box is skipped.
                if (NumericUpDownBorn.Value.HasValue) _vm.Label.Formed = (int)NumericUpDownBorn.Value.Value;
                if (NumericUpDownDied.Value.HasValue) _vm.Label.Disbanded = (int)NumericUpDownDied.Value.Value;
            };

            _vm.UpdateDownloadAction += (HeliumLabel lbl) =>
            {
                TextBoxWebPage.Text = lbl.LabelUrl;
                SublabelsTextBox.Text = _vm.Sublabels;
                ParentLabelTextbox.Text = lbl.ParentLabel;
            };
        }

        public async Task StoreChanges()
        {
            // Country and parent label are read from the controls' current text when this runs.
            await _vm.StoreChanges(ComboBoxCountry.Text, ParentLabelTextbox.Text);
        }

        public void RestoreData()
        {
            _vm.RestoreData();
        }

        private void ActionButton_OnClick(object sender, RoutedEventArgs e)
        {
            string url = TextBoxWebPage.Text;
            // A null or empty address does nothing, and any exception from opening it becomes a
            // message box.
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    GeneralAppHelpers.OpenUrl(url);
                }
                catch
                {
                    MessageBox.Show("Could not open url");
                }
            }
        }

        public async Task Populate(int labelId)
        {
            try
            {
                await _vm.Populate(labelId);

                // The controls are filled only for a positive id; for zero or less, only the view
                // model's Populate runs.
                if (labelId > 0)
                {
                    ParentLabelTextbox.Text = _vm.ParentLabel;
                    ComboBoxCountry.ItemsSource = _vm.Countries;
                    ComboBoxCountry.SelectedItem = _vm.SelectedCountry;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Could not load label: " + ex.Message);
            }
        }

        public void SetFromDownloadData(PluginLabelInformation data)
        {
            _vm.SetInformationFromResult(data);
        }
    }
}
