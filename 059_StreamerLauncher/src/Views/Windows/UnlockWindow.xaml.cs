using Streamer.Launcher.IoC;
using Streamer.Launcher.ViewModels;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.Views.Windows
{
    /// <summary>
    /// Takes the licence details; UnlockWindowViewModel validates and registers them through the
    /// licence manager.
    /// </summary>
    public partial class UnlockWindow : RadWindow
    {
        public UnlockWindow()
        {
            InitializeComponent();
            DataContext = ViewModelResolver.Resolve<UnlockWindowViewModel>();
        }
    }
}
