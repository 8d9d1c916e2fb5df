using Streamer.Launcher.IoC;
using Streamer.Launcher.ViewModels;
using Streamer.Launcher.ViewModels.Partials;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.Views.Windows
{
    /// <summary>
    /// Chooses the database type and connection and tests it; on a true dialog result
    /// ViewModel.DatabaseSettings hold the chosen database.
    /// </summary>
    public partial class OpenDatabaseWindow : RadWindow
    {
        public OpenDatabaseWindow(DatabaseSettings databaseSettings)
        {
            InitializeComponent();
            ViewModel = ViewModelResolver.Resolve<OpenDatabaseWindowViewModel>();
            ViewModel.DatabaseSettings = databaseSettings;
            DataContext = ViewModel;
        }

        public OpenDatabaseWindowViewModel ViewModel { get; }
    }
}
