using Telerik.Windows.Controls;

namespace Streamer.Launcher.Views.Windows
{
    /// <summary>
    /// Shown by BusyWindowFactory while a long task runs; its DataContext is a BusyWindowViewModel.
    /// </summary>
    public partial class BusyWindow : RadWindow
    {
        public BusyWindow()
        {
            InitializeComponent();
        }
    }
}
