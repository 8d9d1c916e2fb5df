using Helium.App.Infrastructure.Bootstrapper;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagDownloader;

/// <summary>
/// Drives the availability of the input modes (Artist/Album, Barcode,
/// Catalog Number) on the input wizard page. Populated by the view via
/// Init(...).
/// </summary>
public class TagDownloaderInputViewModel : ViewModelBase
{
    private ITagDownloaderEngine Engine { get; }

    public TagDownloaderInputViewModel()
    {
        // Resolved once per view model and reused for every Init call.
        Engine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
    }

    private bool _artistAlbumSupported;
    public bool ArtistAlbumSupported
    {
        get => _artistAlbumSupported;
        set
        {
            _artistAlbumSupported = value;
            this.OnPropertyChanged(() => ArtistAlbumSupported);
        }
    }

    private bool _barcodeSupported;
    public bool BarcodeSupported
    {
        get => _barcodeSupported;
        set
        {
            _barcodeSupported = value;
            this.OnPropertyChanged(() => BarcodeSupported);
        }
    }

    private bool _catalogNumberSupported;
    public bool CatalogNumberSupported
    {
        get => _catalogNumberSupported;
        set
        {
            _catalogNumberSupported = value;
            this.OnPropertyChanged(() => CatalogNumberSupported);
        }
    }

    /// <summary>
    /// Computes the per-mode availability flags for the given source and
    /// downloader file.
    /// </summary>
    public void Init(TagDownloaderSource source, string downloaderFile)
    {
        // Each flag raises PropertyChanged, so the bound radio buttons enable or disable right
        // away.
        ArtistAlbumSupported = DownloadSourceProps.SupportsArtistAlbum(source, downloaderFile, Engine);
        BarcodeSupported = DownloadSourceProps.SupportsBarcode(source, downloaderFile, Engine);
        CatalogNumberSupported = DownloadSourceProps.SupportsCatalogNumber(source, downloaderFile, Engine);
    }
}
