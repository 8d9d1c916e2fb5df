/*
 * Hosts the database page. The constructor binds a resolved DatabasePageViewModel, and
 * ReloadViewModel can rebind a newly resolved one later, after settings are saved.
 */
using System.Windows.Controls;
using Streamer.Launcher.IoC;
using Streamer.Launcher.Wpf.Interfaces;
using Streamer.Launcher.Wpf.ViewModels;

namespace Streamer.Launcher.Wpf.Views
{
    public partial class DatabasePage : Page, IPage
    {
        public DatabasePage()
        {
            InitializeComponent();
            this.ReloadViewModel();
        }

        public void ReloadViewModel()
        {
            var databasePageViewModel = ViewModelResolver.Resolve<DatabasePageViewModel>();
            // Gives the view model a back-reference to this page so that its SaveSettings can call
            // ReloadViewModel.
            databasePageViewModel.Page = this;
            this.DataContext = databasePageViewModel;
        }
    }
}
