/*
 * Shows a modal dialog for entering a template name, then returns that name and the id the view
 * model gives for it. SaveTemplate calls populate before ShowDialog, so the Loaded handler already
 * has the view model and the description. Loaded awaits Init before it binds the view model and
 * sets the description.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;

namespace Helium.App.Dialogs
{
    public partial class SaveTemplateDialog : ImBaseWindow
    {
        private string _currentDesc;
        private SaveTemplateVm _vm;

        #region Construction and initialization

        public SaveTemplateDialog()
        {
            InitializeComponent();
            Owner = (ContentControl) Application.Current.MainWindow;
        }

        private void populate(TemplateType templateType, string currentDesc)
        {
            _vm = new SaveTemplateVm(templateType);
            _currentDesc = currentDesc;
        }

        #endregion

        public static string SaveTemplate(TemplateType templateType, string currentDesc, out int existingId)
        {
            // Stays -1 unless the dialog is confirmed with OK.
            existingId = -1;
            var form = new SaveTemplateDialog();
            form.populate(templateType, currentDesc);
            form.ShowDialog();
            if (form.DialogResult == true)
            {
                existingId = form._vm.ExistingId(form.TemplateName.Text);
                return form.TemplateName.Text;
            }
            // Any close other than through OK yields an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Pushes each keystroke to the bound source instead of waiting for focus loss.
        /// </summary>
        private void TemplateName_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await _vm.Init();
            DataContext = _vm;
            // Assigned after Init, so the caller's description replaces any value Init sets.
            _vm.Description = _currentDesc;
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            // SaveTemplate checks for true before it reads the name.
            DialogResult = true;
            Close();
        }
    }
}
