using Helium.App.UserControls;
namespace Helium.App.UserControls
{
    /// <summary>
    /// The filter bar above the genre, year, label, artist, track and music-explorer pages: the simple filter, told
    /// which page it filters.
    /// </summary>
    public class HorizontalSimpleFilterUserControl : SimpleFilterUserControl
    {
        public HorisontalFilterView HorisontalFilterView { get; set; }

        /// <summary>The collection volumes chosen in the bar ("1,4"), which the music explorer filters by.</summary>
        public string SelectedVolumeIds => CollVolumeUserControl.SelectedVolumeIds;
    }
}
