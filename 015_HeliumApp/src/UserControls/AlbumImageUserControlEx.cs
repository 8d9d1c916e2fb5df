namespace Helium.App.UserControls
{
    /// <summary>
    /// The album tile's picture in the album thumbnails and the track list's album column: the album picture with
    /// its overlay buttons and menu (<see cref="AlbumImageUserControl"/>), which can be pointed at a new picture
    /// file after the picture changed.
    /// </summary>
    public class AlbumImageUserControlEx : AlbumImageUserControl
    {
        /// <summary>Shows the picture at <paramref name="imagePath"/>, read again even when the path is unchanged.</summary>
        public void Refresh(string imagePath)
        {
            Source = null;
            Source = imagePath;
        }

        /// <summary>
        /// The album's data changed (its collections, for example): the overlay's tooltip is built again
        /// from the album as the view cache now holds it.
        /// </summary>
        public void ForceUpdateOverlay()
        {
            ActiveAlbum = Infrastructure.Bootstrapper.ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache(AlbumId);
            AssignToolTip();
        }
    }
}
