/*
 * Code-behind that builds the page from its XAML and binds it to a GeneralPageViewModel taken from
 * ViewModelResolver.
 */
using System.Windows.Controls;
using Streamer.Launcher.IoC;
using Streamer.Launcher.ViewModels;

namespace Streamer.Launcher.Wpf.Views
{
    public partial class GeneralPage : Page
    {
        public GeneralPage()
        {
            InitializeComponent();
            DataContext = ViewModelResolver.Resolve<GeneralPageViewModel>();
        }
    }
}
