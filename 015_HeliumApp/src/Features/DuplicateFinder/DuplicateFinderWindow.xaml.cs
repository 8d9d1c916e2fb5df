/*
 * Hosts the album comparison as a modal dialog: CompareAlbums opens it for a source album and its
 * candidates and returns the album to keep, or null unless the keep-recommended button was used.
 * On load the view model's summaries are built first, then the two album detail controls load the
 * source and the first candidate. Later navigation reloads the compare control through the
 * callback handed to the view model.
 */
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.UserControls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Button = System.Windows.Controls.Button;

namespace Helium.App.Features.DuplicateFinder
{
    /// <summary>
    /// Interaction logic for CompareAlbumsWindow.xaml
    /// </summary>
    public partial class CompareAlbumsWindow : ImBaseWindow
    {
        private int SourceAlbum { get; set; }
        /// <summary>
        /// Set only by the keep-recommended button; stays null when the window is closed any other
        /// way.
        /// </summary>
        private int? KeepAlbumId { get; set; }

        public static int? CompareAlbums(int sourceAlbumId, List<int> albumIds)
        {            
            // Populate runs before ShowDialog so the ids are in place when Loaded fires.
            var dlg = new CompareAlbumsWindow();
            dlg.Populate(sourceAlbumId, albumIds);
            dlg.ShowDialog();
            return dlg.KeepAlbumId;
        }

        private readonly CompareAlbumsWindowViewModel _viewModel =
            new CompareAlbumsWindowViewModel(Helium.App.Infrastructure.Bootstrapper.ServiceLocator.Instance.AlbumViewBusiness);

        public CompareAlbumsWindow()
        {
            InitializeComponent();
            Owner = (System.Windows.Controls.ContentControl) Application.Current.MainWindow;
            DataContext = _viewModel;
        }

        private void Populate(int sourceAlbumId, List<int> albumIds)
        {
            SourceAlbum = sourceAlbumId;
            AlbumDetailsSource.SetReadOnlyMode();
            AlbumDetailsComp.SetReadOnlyMode();
            // The async lambda becomes the view model's Action<int>, so navigation does not wait
            // for the compare control to finish loading.
            _viewModel.Populate(albumIds, async albumId =>
            {
                await AlbumDetailsComp.AlbumSelected(albumId);
            });
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void KeepRecommendedButton_OnClick(object sender, RoutedEventArgs e)
        {
            KeepAlbumId = _viewModel.RecommendedAlbumId;
            Close();
        }

        private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);

            // Summaries load before the detail controls; GetFirstDestAlbum throws if the candidate
            // list is empty.
            await _viewModel.LoadSummariesAsync(SourceAlbum);
            await AlbumDetailsSource.AlbumSelected(SourceAlbum);

            var firstDestAlbum = _viewModel.GetFirstDestAlbum();
            await AlbumDetailsComp.AlbumSelected(firstDestAlbum);
        }

        private void ImBaseWindow_PreviewClosed(object sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
        }
    }
}
