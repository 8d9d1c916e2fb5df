/*
 * Edits a single label record through an EditLabelVm that is also the window's data context.
 * Populate loads the view model asynchronously, then fills the parent-label and country combo
 * boxes and the header. If loading throws, a flag makes OK close without storing anything. The
 * view model's UpdateModelAction callback copies the biography, contact info and year fields from
 * the controls into the model. OK passes the combo box texts to the view model's StoreChanges, and
 * Cancel asks it to restore data, ignoring any failure.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.App.Features.Editing;

// ReSharper disable ArrangeThisQualifier

namespace Helium.App.Dialogs
{
  public partial class EditLabelWindow : ImBaseWindow
  {
    readonly EditLabelVm _vm = new EditLabelVm();
    bool _loadFailed;

    public EditLabelWindow()
    {
      InitializeComponent();

      // Set owner
      Owner = (Window)Application.Current.MainWindow;

      // The view model invokes this callback to pull in values held only in controls; an empty
      // year box leaves the stored year unchanged rather than clearing it.
      _vm.UpdateModelAction += () =>
      {
        _vm.Label.Profile = BiographyTextBox.Text;
        _vm.ContactInfo = ContactInfoTb.Text;
        if (NumericUpDownBorn.Value.HasValue) _vm.Label.Formed = (int)NumericUpDownBorn.Value.Value;
        if (NumericUpDownDied.Value.HasValue) _vm.Label.Disbanded = (int)NumericUpDownDied.Value.Value;
      };

      // Set datacontext
      DataContext = _vm;
    }

    public async Task Populate(int labelId)
    {
      try
      {

        // The combo boxes are assigned only after the asynchronous load completes, so the lists
        // and selected items already exist when bound.
        await _vm.Populate(labelId);

        ComboBoxParentLabel.ItemsSource = _vm.ParentLabels;
        ComboBoxParentLabel.SelectedItem = _vm.SelectedParentLabel;

        ComboBoxCountry.ItemsSource = _vm.Countries;
        ComboBoxCountry.SelectedItem = _vm.SelectedCountry;

        Header = TranslationHelper.GetString("EditLabelWindow") + ": " + _vm.Label.LabelName;
      }
      catch (Exception ex)
      {
        // Lets the OK handler close without calling StoreChanges on a model that never loaded.
        _loadFailed = true;
        MessageBox.Show("Could not load label data: " + ex.Message);
      }
    }

    private void ActionButton_OnClick(object sender, RoutedEventArgs e)
    {
      // Get url and navigate to it
      var url = TextBoxWebPage.Text;
      if (!string.IsNullOrEmpty(url))
      {
        try
        {
          if (!url.Contains("://"))
            url = "http://" + url;

          Uri uri;
          if (Uri.TryCreate(url, UriKind.Absolute, out uri) &&
              (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            Process.Start(uri.AbsoluteUri);
          else
            MessageBox.Show("Could not open url");
        }
        catch
        {
          MessageBox.Show("Could not open url");
        }
      }
    }

    void StoreChanges()
    {
      // Passes the typed text of the combo boxes rather than their selected items, so a value
      // entered by hand also reaches the view model.
      _vm.StoreChanges(ComboBoxCountry.Text, ComboBoxParentLabel.Text);
    }

    private void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      if (_loadFailed)
      {
        Close();
        return;
      }

      // Shows the busy indicator and marks the dialog accepted before the changes are written and
      // the window closes.
      BusyIndicator.IsBusy = true;
      DialogResult = true;
      StoreChanges();
      Close();
    }

    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        // Any failure while restoring is swallowed so that Cancel still closes the window.
        _vm.RestoreData();
      }
      catch
      {
      }

      Close();
    }
  }
}
