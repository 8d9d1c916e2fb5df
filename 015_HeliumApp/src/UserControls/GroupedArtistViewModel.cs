/*
 * Builds the top-level nodes of a grouped artist tree from the artists of the ArtistViewVm given
 * to Populate. Depending on GroupMode, each root is either one artist or one distinct group key
 * (first letter, country, formed or disbanded text, rating text or item count), sorted ascending
 * or descending. ChangeGroupMode stores the mode and direction and rebuilds from the SourceVm kept
 * by the last Populate call. Tree events come in through three commands: item preparation assigns
 * icons, load-on-demand is marked handled and switched off for album nodes, and selection passes
 * artist or album ids to the two callbacks.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Helium.App.Classes;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls;

public class GroupedArtistViewModel : ViewModelBase
{
	private ObservableCollection<GroupedArtistNodeItem> _items;

	/// <summary>
	/// Static, so the sort direction is shared by every instance; it starts false, so until
	/// ChangeGroupMode runs every list is sorted descending.
	/// </summary>
	private static bool _ascendingGrouping;

	public Action<int> ArtistSelectedAction { get; set; }

	public Action<int> AlbumSelectedAction { get; set; }

	private ArtistViewVm SourceVm { get; set; }

	public ObservableCollection<GroupedArtistNodeItem> Items
	{
		get { return _items; }
		set
		{
			_items = value;
			OnPropertyChanged(() => Items);
		}
	}

	public ICommand LoadOnDemandCommand { get; set; }

	public ICommand ItemPreparedCommand { get; set; }

	public ICommand SelectionChangedCommand { get; set; }

	/// <summary>
	/// Holds the enum's default value until ChangeGroupMode sets it.
	/// </summary>
	public ArtistGroupModes GroupMode { get; private set; }

	public GroupedArtistViewModel()
	{
		LoadOnDemandCommand	 = new DelegateCommand(On_LoadOnDemandCommand);
		ItemPreparedCommand	 = new DelegateCommand(On_ItemPreparedCommand);
		SelectionChangedCommand = new DelegateCommand(On_SelectionChanged);

		_items = [];
	}

	public void Populate(ArtistViewVm vm)
	{
		SourceVm = vm;

		InternalPopulate ( );
	}

	/// <summary>
	/// "blur" gives "B"; a null or empty name gives an empty key, so all unnamed artists fall into
	/// one group. ToUpper uses the current culture.
	/// </summary>
	private static string GetFirstLetterOrEmpty(string artistName)
	{
		return !string.IsNullOrEmpty(artistName) ? artistName.Substring(0, 1).ToUpper ( ) : string.Empty;
	}

	private void InternalPopulate()
	{
		// Clearing first means each rebuild replaces the roots instead of adding to them.
		Items.Clear ( );

		switch (GroupMode)
		{
			case ArtistGroupModes.None:

				// With no grouping, every artist becomes a root of its own, ordered by name.
				foreach (var artist in _ascendingGrouping ?
					SourceVm.Artists.OrderBy(x => x.ArtistName) :
					SourceVm.Artists.OrderByDescending(x => x.ArtistName))
				{
					AddArtistNode(artist);
				}

				break;

			case ArtistGroupModes.ArtistLetter:
			{
				// Keys are made distinct before sorting: names "Abba", "AC/DC" and "Blur" give "A"
				// and "B", ordered A, B when ascending.
				var firstChars
					= (_ascendingGrouping ? SourceVm.Artists.Select(x => GetFirstLetterOrEmpty(x.ArtistName)).Distinct().OrderBy(x => x)
						: SourceVm.Artists.Select(x => GetFirstLetterOrEmpty(x.ArtistName)).Distinct().OrderByDescending(x => x))!;

				foreach (var firstChar in firstChars)
				{
					// A group node uses the key as both path and title, with id 0.
					AddInternalNode(firstChar, NodeType.ArtistFirstLetter, firstChar, 0);
				}
			}
			break;

			case ArtistGroupModes.Country:
			{
				var countries
					= _ascendingGrouping ?
						  SourceVm.Artists.Select(x => x.Country).Distinct().OrderBy(x => x)
						: SourceVm.Artists.Select(x => x.Country).Distinct().OrderByDescending(x => x);

				foreach (var country in countries)
				{
					AddInternalNode(country, NodeType.Country, country, 0);
				}
			}
			break;

			case ArtistGroupModes.Disbanded:
			{
				var disbandeds = _ascendingGrouping ?
							SourceVm.Artists.Select(x => x.FormattedDisbandedString).Distinct().OrderBy(x => x) :
							SourceVm.Artists.Select(x => x.FormattedDisbandedString).Distinct().OrderByDescending(x => x);

				foreach (var disbanded in disbandeds)
				{
					AddInternalNode(disbanded, NodeType.Disbanded, disbanded, 0);
				}
			}
			break;

			case ArtistGroupModes.Formed:
			{

				var formeds = _ascendingGrouping ?
					  SourceVm.Artists.Select(x => x.FormattedFormedString).Distinct().OrderBy(x => x) :
					  SourceVm.Artists.Select(x => x.FormattedFormedString).Distinct().OrderByDescending(x => x);

				foreach (var formed in formeds)
				{
					AddInternalNode(formed, NodeType.Formed, formed, 0);
				}
			}
			break;

			case ArtistGroupModes.Rating:
			{
				var ratings = _ascendingGrouping ?
							SourceVm.Artists.Select(x => x.RatingText).Distinct().OrderBy(x => x) :
							SourceVm.Artists.Select(x => x.RatingText).Distinct().OrderByDescending(x => x);

				foreach (var rating in ratings)
				{
					AddInternalNode(rating, NodeType.Rating, rating, 0);
				}
			}
			break;

			case ArtistGroupModes.TotalItems:
			{
				// Counts are sorted as numbers before being turned into text, so 9 comes before 10
				// when ascending; the count is also stored as the node's Id.
				var totalTracks = _ascendingGrouping ?
							  SourceVm.Artists.Select(x => x.TotalItems).Distinct().OrderBy(x => x) :
							  SourceVm.Artists.Select(x => x.TotalItems).Distinct().OrderByDescending(x => x);

				foreach (var trackCount in totalTracks)
				{
					AddInternalNode(trackCount.ToString(), NodeType.TotalTracks, trackCount.ToString(), trackCount);
				}
			}
			break;
		}
	}

	private void AddArtistNode(HeliumArtist artist)
	{
		var node = new GroupedArtistNodeItem
		{
			NodeType		= NodeType.Artist,
			Parent			= null,
			IsRoot			= true,
			Level			= 1,
			Title			= artist.ArtistName,
			Path			= artist.ArtistName,
			Id				= artist.ArtistId,
			Artist			= artist,
			ArtistViewModel = SourceVm
		};

		Items.Add(node);
	}

	/// <summary>
	/// Group roots get Level -1, artist roots Level 1, and only artist roots carry an Artist.
	/// </summary>
	private void AddInternalNode(string path, NodeType nodeType, string title, int id)
	{
		var node = new GroupedArtistNodeItem
		{
			NodeType		= nodeType,
			Parent			= null,
			IsRoot			= true,
			Level			= -1,
			Title			= title,
			Path			= path,
			Id				= id,
			ArtistViewModel = SourceVm
		};

		Items.Add(node);
	}

	private void On_ItemPreparedCommand(object obj)
	{
		var eventArgs = obj as RadTreeViewItemPreparedEventArgs;
		if (eventArgs == null)
		{
			return;
		}

		// If the prepared item is not a GroupedArtistNodeItem, null is passed on.
		var item = eventArgs.PreparedItem.Item as GroupedArtistNodeItem;

		NodeIconManager.AssignIconArtist(eventArgs, item);
	}

	private void On_LoadOnDemandCommand(object obj)
	{
		var eventArgs = obj as RadRoutedEventArgs;
		if (eventArgs == null)
		{
			return;
		}

		// The event is marked handled before any check, so it is handled even when the source is
		// not a tree item.
		eventArgs.Handled = true;

		var item =eventArgs.OriginalSource as RadTreeViewItem;
		if (item ==null)
		{
			return;
		}

		var nodeItem = item.Item as GroupedArtistNodeItem;
		if (nodeItem == null)
		{
			return;
		}

		// Only album nodes (the leaves) get load-on-demand switched off here; other node types keep it,
		// and the event is still marked handled.
		if (nodeItem.NodeType != NodeType.Album)
		{
			return;
		}

		// Turning load-on-demand off on album nodes stops the tree from trying to expand them
		// further.
		item.IsLoadOnDemandEnabled = false;
	}

	private void On_SelectionChanged(object obj)
	{
		if (obj is not SelectionChangedEventArgs selectionChangedEventArgs)
		{
			return;
		}

		if (selectionChangedEventArgs.AddedItems != null && selectionChangedEventArgs.AddedItems.Count > 0)
		{
			// Only the first added item is used; an item of another type becomes null, which
			// HandleSelection ignores.
			var node = selectionChangedEventArgs.AddedItems[0] as GroupedArtistNodeItem;

			HandleSelection(node);
		}
	}

	public void HandleSelection(GroupedArtistNodeItem item)
	{
		if (item == null)
		{
			return;
		}

		// Group-key nodes match neither case, so selecting them calls neither callback.
		switch (item.NodeType)
		{
			case NodeType.Artist:

				ArtistSelectedAction?.Invoke(item.Id);

				break;

			case NodeType.Album:

				AlbumSelectedAction?.Invoke(item.Id);

				break;
		}
	}

	public void ChangeGroupMode(ArtistGroupModes mode, bool ascending)
	{
		// Because the field is static, the new direction also applies to the next rebuild of any
		// other instance.
		_ascendingGrouping = ascending;
		GroupMode		   = mode;

		InternalPopulate();
	}
}
