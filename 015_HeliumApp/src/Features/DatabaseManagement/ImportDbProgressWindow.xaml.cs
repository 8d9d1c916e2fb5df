using System;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Helpers.View;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DatabaseManagement;

public partial class ImportDbProgressWindow : RadWindow, IViewModelAware<ImportDbProgressViewModel>
{
    public ImportDbProgressViewModel ViewModel { get; set; }

    public ImportDbProgressWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;

        // 28 is the last index of the 29-key standard step list.
        ProgressBar.Maximum = 28;
    }
    
    /// <summary>
    /// Starts the import once the window loads; on success, failure or an exception it sets
    /// DialogResult and then closes the window.
    /// </summary>
    private async void ImportDbProgressWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            var returnBool = await ViewModel.PerformImport();

            DialogResult = returnBool;
        }
        catch (Exception)
        {
            DialogResult = false;
        }
        finally
        {
            Close();
        }
    }
}
