/*
 * Loads the unlocked playlists, sorted by name, into a bindable collection; Playlists stays null
 * until Populate finishes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    public class AddToPlaylistVm : ViewModelBase 
    {
        private ObservableCollection<HeliumPlaylist> _playlists;

        public ObservableCollection<HeliumPlaylist> Playlists
        {
            get { return _playlists; }
            set
            {
                _playlists = value;
                // Raises change notification so bound views pick up a replaced collection.
                OnPropertyChanged(() => Playlists);
            }
        }

        public AddToPlaylistVm()
        {
           
        }

        public async Task Populate()
        {
           var list = await ServiceLocator.Instance.PlaylistBusiness.GetPlaylistsAsync();

            // Assigning a whole new collection goes through the setter, so views rebind.
            Playlists = new ObservableCollection<HeliumPlaylist>(list.Where(x=>!x.IsLocked).OrderBy(x=>x.Name));
        }
    }
}
