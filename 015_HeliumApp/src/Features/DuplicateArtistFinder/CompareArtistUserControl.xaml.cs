/*
 * A user control that shows one artist with their tracks, and binds to its own
 * CompareArtistViewModel. LoadArtistAsync fetches the artist, first from the in-memory cache and
 * otherwise from the business layer. It then loads that artist's tracks by name and pushes each
 * field into the view model, which raises change events for the bound UI.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Helium.App.Features.DuplicateArtistFinder
{
    public partial class CompareArtistUserControl : UserControl
    {
        private readonly CompareArtistViewModel _vm = new();

        public CompareArtistUserControl()
        {
            InitializeComponent();
            DataContext = _vm;
        }

        public async Task LoadArtistAsync(int artistId)
        {
            // The async lookup runs only on a cache miss. The code that follows dereferences the
            // result without a null check.
            var dupeArtist = ServiceLocator.Instance.ArtistCache.GetById(artistId)
                             ?? await ServiceLocator.Instance.ArtistViewBusiness.GetSpecificArtistNoDetailAsync(artistId);

            // Tracks are looked up by artist name, not by id. The global remix setting decides
            // whether remixes are included.
            var tracks = ServiceLocator.Instance.TrackViewBusiness.AllTracksFromArtist(
                dupeArtist.ArtistName,
                HeliumGlobal.Instance.IncludeRemixesInAllTracks,
                true);

            _vm.ArtistId = artistId;
            _vm.ArtistName = dupeArtist.ArtistName;
            _vm.ArtistImage = dupeArtist.ArtistImage;
            _vm.Country = dupeArtist.Country;
            // A new collection is assigned instead of clearing the old one, so the Tracks change
            // event rebinds the list in one step.
            _vm.Tracks = new ObservableCollection<HeliumTrack>(tracks);
        }
    }
}
