using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Picks one of the active user's saved templates of a type (the counterpart of SaveTemplateDialog, over the same
    /// list of templates).
    /// </summary>
    public partial class LoadTemplateDialog : ImBaseWindow
    {
        private readonly SaveTemplateVm _vm;

        public LoadTemplateDialog(TemplateType templateType)
        {
            InitializeComponent();
            Owner = (ContentControl)Application.Current.MainWindow;
            _vm = new SaveTemplateVm(templateType);
        }

        /// <summary>
        /// The chosen template, or null when the dialog is cancelled or nothing is chosen.
        /// </summary>
        public static HeliumTemplate LoadFullTemplate(TemplateType templateType)
        {
            var form = new LoadTemplateDialog(templateType);
            form.ShowDialog();
            return form.DialogResult == true ? form.TemplatesList.SelectedItem as HeliumTemplate : null;
        }

        /// <summary>
        /// The data of the chosen template, or an empty string.
        /// </summary>
        public static string LoadTemplate(TemplateType templateType)
        {
            return LoadFullTemplate(templateType)?.TemplateData ?? string.Empty;
        }

        private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await _vm.Init();
            TemplatesList.ItemsSource = _vm.Templates;
        }

        private void TemplatesList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (TemplatesList.SelectedItem != null)
            {
                OKButton_OnClick(sender, e);
            }
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = TemplatesList.SelectedItem != null;
            Close();
        }
    }
}
