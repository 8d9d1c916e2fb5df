namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// The artist insights page's content (ArtistInsightsPage): the key figures of the artists, built
    /// from its markup; the page hands in the data context.
    /// </summary>
    public partial class ArtistInsightsUserControl : HelpBaseUserControl
    {
        public ArtistInsightsUserControl()
        {
            InitializeComponent();
        }
    }
}
