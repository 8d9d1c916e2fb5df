using System.Windows.Controls;
using Streamer.Launcher.IoC;
using Streamer.Launcher.Wpf.Interfaces;
using Streamer.Launcher.Wpf.ViewModels;

namespace Streamer.Launcher.Wpf.Views
{
    public partial class SettingsPage : Page, IPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            this.ReloadViewModel();
        }

        /// <summary>
        /// A fresh view model reads the saved settings again, so Apply compares against them.
        /// </summary>
        public void ReloadViewModel()
        {
            var settingsPageViewModel = ViewModelResolver.Resolve<SettingsPageViewModel>();
            settingsPageViewModel.Page = this;
            this.DataContext = settingsPageViewModel;
        }
    }
}
