/*
 * Runs the view model's import as soon as the window loads and then closes it, with DialogResult
 * true only when PerformImport returns true. ViewModel must be assigned before the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Features.DatabaseManagement;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportDbProgressWindow.xaml
    /// </summary>
    public partial class ImportDbProgressWindow : IViewModelAware<ImportDbProgressViewModel>
    {
        public ImportDbProgressWindow()
        {
            InitializeComponent();

            Owner = (ContentControl) Application.Current.MainWindow;

            // The bar's range is fixed at 0 to 28.
            ProgressBar.Maximum = 28;
        }

        public ImportDbProgressViewModel ViewModel { get; set; }

        /// <summary>
        /// An async void handler cannot pass exceptions to a caller, so any failure is caught here
        /// and reported as DialogResult false.
        /// </summary>
        private async void ImportDbProgressWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (await ViewModel.PerformImport() == false)
                {
                    DialogResult = false;
                }
                else
                {
                    DialogResult = true;
                }
            }
            catch (Exception)
            {
                DialogResult = false;
            }
            finally
            {
                // Close in finally closes the window on success, on a false result and after an
                // exception alike.
                Close();
            }
        }
    }
}
