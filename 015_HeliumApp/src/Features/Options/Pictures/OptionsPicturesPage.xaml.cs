/*
 * Copies the picture settings between the shared HeliumGlobal.Instance and this page's text boxes
 * and check boxes. Populate fills the controls from the stored values, and SaveSettings writes
 * them back field for field. Both methods work on the same singleton, so Populate should run
 * before SaveSettings; otherwise empty boxes and unchecked flags would replace the stored folders
 * and options.
 */
using System.Windows.Controls;
using Helium.App.Models;

namespace Helium.App.Features.Options.Pictures;

/// <summary>
/// The picture options: where album, artist and label pictures are kept, how they are named and copied, and when
/// existing pictures are overwritten.
/// </summary>
public partial class OptionsPicturesPage : Page, IOptionsPage
{
    public OptionsPicturesPage()
    {
        InitializeComponent();
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        var hg = HeliumGlobal.Instance;
        AlbumImageFolderTb.Text = hg.AlbumImageFolder;
        ArtistImageFolderTb.Text = hg.ArtistImageFolder;
        LabelImageFolderTb.Text = hg.LabelImageFolder;
        CustomAlbumPictureTemplateTb.Text = hg.CustomAlbumPictureTemplate;
        // The maximum is shown as its decimal text, so 10 becomes "10", which SaveSettings can
        // parse back with int.TryParse.
        MaximumPicturesToDownloadTb.Text = hg.MaximumPicturesToDownload.ToString();
        CopyPicturesToAlbumFolder.IsChecked = hg.CopyPicturesToAlbumFolder;
        ForceCopyAlbumPicturesDuringAdd.IsChecked = hg.ForceCopyAlbumPicturesDuringAdd;
        OverwriteAlbumImages.IsChecked = hg.OverwriteAlbumImages;
        OverwriteArtistImages.IsChecked = hg.OverwriteArtistImages;
        OverwriteLabelImages.IsChecked = hg.OverwriteLabelImages;
        OverwriteExistingAlbumPictureInTags.IsChecked = hg.OverwriteExistingAlbumPictureInTags;
        OverwriteExistingArtistPictureInTags.IsChecked = hg.OverwriteExistingArtistPictureInTags;
        AlwaysOpenAlbumFolderChangeAlbumPicture.IsChecked = hg.AlwaysOpenAlbumFolderChangeAlbumPicture;
        ForceCachePictures.IsChecked = hg.ForceCachePictures;
    }

    /// <summary>
    /// A number that does not parse keeps the stored maximum.
    /// </summary>
    public void SaveSettings()
    {
        var hg = HeliumGlobal.Instance;
        hg.AlbumImageFolder = AlbumImageFolderTb.Text;
        hg.ArtistImageFolder = ArtistImageFolderTb.Text;
        hg.LabelImageFolder = LabelImageFolderTb.Text;
        hg.CustomAlbumPictureTemplate = CustomAlbumPictureTemplateTb.Text;
        // TryParse fails on empty text, letters or a value beyond the range of int, such as "abc"
        // or "99999999999", and then the stored maximum is left alone; a signed value such as "-5"
        // parses and is stored.
        if (int.TryParse(MaximumPicturesToDownloadTb.Text, out var max))
            hg.MaximumPicturesToDownload = max;
        // IsChecked is a nullable bool that is null only in the indeterminate state of a
        // three-state box, and ?? false saves that state as off, like an unchecked box.
        hg.CopyPicturesToAlbumFolder = CopyPicturesToAlbumFolder.IsChecked ?? false;
        hg.ForceCopyAlbumPicturesDuringAdd = ForceCopyAlbumPicturesDuringAdd.IsChecked ?? false;
        hg.OverwriteAlbumImages = OverwriteAlbumImages.IsChecked ?? false;
        hg.OverwriteArtistImages = OverwriteArtistImages.IsChecked ?? false;
        hg.OverwriteLabelImages = OverwriteLabelImages.IsChecked ?? false;
        hg.OverwriteExistingAlbumPictureInTags = OverwriteExistingAlbumPictureInTags.IsChecked ?? false;
        hg.OverwriteExistingArtistPictureInTags = OverwriteExistingArtistPictureInTags.IsChecked ?? false;
        hg.AlwaysOpenAlbumFolderChangeAlbumPicture = AlwaysOpenAlbumFolderChangeAlbumPicture.IsChecked ?? false;
        hg.ForceCachePictures = ForceCachePictures.IsChecked ?? false;
    }
}
