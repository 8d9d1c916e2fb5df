namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// The genre insights page's content (GenreInsightsPage): the key figures of the genres, built
    /// from its markup; the page hands in the data context.
    /// </summary>
    public partial class GenreInsightsUserControl : HelpBaseUserControl
    {
        public GenreInsightsUserControl()
        {
            InitializeComponent();
        }
    }
}
