/*
 * Shows an artist biography: SetHtml converts HTML input to Markdown, stores the result in the
 * view model set as DataContext, and the Bio setter raises change notification so bindings
 * refresh.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;

namespace Helium.App.UserControls.Views
{
    public class ArtistDetailsBioUserControlViewModel : Telerik.Windows.Controls.ViewModelBase
    {
        private string _bio;

        public string Bio
        {
            get => _bio;
            set
            {
                _bio = value;
                OnPropertyChanged("Bio");
            }
        }
    }

    public partial class ArtistDetailsBioUserControl : UserControl
    {
        private readonly ArtistDetailsBioUserControlViewModel _viewModel = new();

        public ArtistDetailsBioUserControl()
        {
            InitializeComponent();
            // Bindings in the control resolve against this view model instance.
            DataContext = _viewModel;
        }

        public void OnLinkClicked(string url)
        {
        }

        public void SetHtml(string html)
        {
            // Input that IsHtml rejects is stored unchanged.
            _viewModel.Bio = HtmlToMarkdownConverter.IsHtml(html) ? HtmlToMarkdownConverter.Convert(html) : html;
        }
    }
}
