/*
 * Dialog sharing the tag editor's view model; each action button runs one field operation on it,
 * then closes the window.
 */
namespace Helium.App.Features.AdvancedTagEditor
{
    public partial class BatchFieldEditWindow : Helium.App.UserControls.ImBaseWindow
    {
        private readonly AteVm _vm;

        public BatchFieldEditWindow(AteVm vm)
        {
            InitializeComponent();
            _vm = vm;
            Owner = (System.Windows.Controls.ContentControl)System.Windows.Application.Current.MainWindow;
            // The window's bindings and the append and replace calls all use this same view model.
            DataContext = vm;
        }

        private async void AppendButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Close runs only after the call completes, so an exception leaves the window open.
            await _vm.AppendToFieldAsync();
            Close();
        }

        private async void ReplaceButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            await _vm.ReplaceInFieldAsync();
            Close();
        }

        private void CloseButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
