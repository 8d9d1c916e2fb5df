/*
 * Code-behind that binds the insights control to the shared LabelViewVm from application
 * resources. It has that view model load label insights whenever the page's Loaded event fires.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Views;

public partial class LabelInsightsPage : UserControl, IContentUnloader
{
    private readonly LabelViewVm _vm;

    public LabelInsightsPage()
    {
        InitializeComponent();
        // The as-cast yields null for a missing or differently typed resource, and OnLoaded then
        // does nothing.
        _vm = Application.Current.Resources["LabelViewVm"] as LabelViewVm;
        InsightsControl.DataContext = _vm;
        Loaded += OnLoaded;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_vm != null) await _vm.LoadLabelInsightsAsync();
    }

    public void UnloadContent()
    {
    }
}
