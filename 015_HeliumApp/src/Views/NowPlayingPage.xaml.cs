/*
 * Code-behind for a page that shows a picture, similar artists and albums, bound to a
 * NowPlayingViewModel. The constructor restores the picture row height from HeliumGlobal, and
 * SavePictureHeight writes it back and clears the view model's temporary pictures. Double-clicking
 * an artist or album opens its details in the main window, and left-clicking the image opens its
 * context menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for NowPlayingPage.xaml
    /// </summary>
    public partial class NowPlayingPage
    {
        #region Declarations

        private readonly NowPlayingViewModel _vm = new NowPlayingViewModel();

        #endregion

        #region Constructor

        public NowPlayingPage()
        {
            InitializeComponent();
            DataContext = _vm;
            // Empty handlers give both actions at least one subscriber.
            _vm.ClearPictureAction += delegate { };
            _vm.BindAction += delegate { };

            var height = HeliumGlobal.Instance.NP_PicHeight;
            // Stored heights of 5 or less fall back to a default, so a stored 0 becomes 240
            // pixels.
            if (height <= 5) height = 240;
            PicRowDefinition.Height= new GridLength(height);
        }

        #endregion

        #region Methods

        public void SavePictureHeight()
        {
            // The constructor reads this value back the next time a page is built.
            HeliumGlobal.Instance.NP_PicHeight = PicRowDefinition.Height.Value;
            _vm.ClearTempPictures();
        }

        #endregion

        #region Grid and combo events

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            HeliumArtist artist = (HeliumArtist)SimilarArtistsLb.SelectedItem;
            if (artist == null) return;
            GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        }

        private void AlbumControl_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            HeliumAlbum album = (HeliumAlbum)AlbumsLb.SelectedItem;
            if (album == null) return;
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
        }

        private void UIElement_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var semail = sender as Image;
            // Opens the image's own context menu to its left on a left-button release, instead of
            // waiting for a right click.
            RadContextMenu contextMenu = RadContextMenu.GetContextMenu(semail);
            contextMenu.PlacementTarget = semail;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            contextMenu.IsOpen = true;
        }

        #endregion
    }
}
