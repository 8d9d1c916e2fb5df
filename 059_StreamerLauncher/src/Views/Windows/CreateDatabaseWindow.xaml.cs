using Streamer.Launcher.IoC;
using Streamer.Launcher.ViewModels;
using Streamer.Launcher.ViewModels.Partials;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.Views.Windows
{
    /// <summary>
    /// Creates a new library database; on a true dialog result ViewModel.DatabaseSettings hold it.
    /// </summary>
    public partial class CreateDatabaseWindow : RadWindow
    {
        public CreateDatabaseWindow(DatabaseSettings databaseSettings)
        {
            InitializeComponent();
            ViewModel = ViewModelResolver.Resolve<CreateDatabaseWindowViewModel>();
            ViewModel.DatabaseSettings = databaseSettings;
            DataContext = ViewModel;
        }

        public CreateDatabaseWindowViewModel ViewModel { get; }
    }
}
