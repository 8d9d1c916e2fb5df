/*
 * Holds search-result state for a Telerik view model: a busy flag, the active result view, and the
 * selected album, whose setter keeps SelectedAlbumId in step with it.
 */
using Telerik.Windows.Controls;

using Helium.App.Models.Types;
using Helium.Models;
namespace Helium.App.ViewModels
{
	public class SearchResultsVm : ViewModelBase
	{
		private bool _isBusy;

		private int _selectedAlbumId;

		private HeliumAlbum? _selectedAlbum;

		// Properties
		public bool IsBusy
		{
			get
			{
				return _isBusy;
			}
			set
			{
				_isBusy = value;
				OnPropertyChanged(() => IsBusy);
			}
		}
		public SearchResultView ActiveView { get; set; }
		public int SelectedAlbumId
		{
			get
			{
				return _selectedAlbumId;
			}
			set
			{
				_selectedAlbumId = value;
				OnPropertyChanged(() => SelectedAlbumId);
			}
		}
		public HeliumAlbum? SelectedAlbum
		{
			get
			{
				return _selectedAlbum;
			}
			set
			{
				if (!ReferenceEquals(value, _selectedAlbum))
				{
					_selectedAlbum = value;
				}
				// This runs on every set, even when the reference is unchanged. A null album sets
				// the id to -1; otherwise the id takes the album's AlbumId.
				if (SelectedAlbum != null)
				{
					SelectedAlbumId = SelectedAlbum!.AlbumId;
				}
				else
				{
					SelectedAlbumId = -1;
				}
			}
		}
	}
}
