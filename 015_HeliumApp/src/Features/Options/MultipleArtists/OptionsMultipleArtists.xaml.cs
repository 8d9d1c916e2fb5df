using System.Windows.Controls;
using Helium.App.Models;

namespace Helium.App.Features.Options.MultipleArtists;

/// <summary>
/// How tracks with several artists are written: the WMA separator and separate Vorbis fields.
/// </summary>
public partial class OptionsMultipleArtists : Page, IOptionsPage
{
    public OptionsMultipleArtists()
    {
        InitializeComponent();
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        WmaArtistSeparatorTb.Text = HeliumGlobal.Instance.WmaArtistSeparator;
        SaveVorbisArtistsSeparated.IsChecked = HeliumGlobal.Instance.SaveVorbisArtistsSeparated;
    }

    public void SaveSettings()
    {
        HeliumGlobal.Instance.WmaArtistSeparator = WmaArtistSeparatorTb.Text;
        HeliumGlobal.Instance.SaveVorbisArtistsSeparated = SaveVorbisArtistsSeparated.IsChecked ?? false;
    }
}
