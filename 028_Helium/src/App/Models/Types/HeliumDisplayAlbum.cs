/*
 * Wraps an album for display. FromAlbum copies the stored album fields from a source album along
 * with a column width, and the other members hold UI state: expansion, layout sizes, cover image
 * and track lists. The observable setters call OnPropertyChanged so bindings refresh. Setting
 * Expanded also updates ExpandedText, so both notify together. The favourite icon path and opacity
 * are recomputed on each read from IsFavourite and the global theme flag.
 */
using Helium.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Helium.App.Models.Types;

public class HeliumDisplayAlbum : HeliumAlbum
{
	public ObservableCollection<HeliumTrack>? Tracks { get; set; }
	public ICollectionView GroupedTracks { get; set; }
	private bool _expanded;
	public bool Expanded
	{
		get => _expanded;
		// True gives ExpandedText "Collapse" and false gives "Expand". ExpandedText stays null
		// until Expanded is first assigned.
		set { _expanded = value; OnPropertyChanged(nameof(Expanded)); ExpandedText = _expanded ? "Collapse" : "Expand"; }
	}

	private string? _expandedText;
	public string? ExpandedText
	{
		get => _expandedText;
		set { _expandedText = value; OnPropertyChanged(nameof(ExpandedText)); }
	}

	public bool Expandable { get; set; }

	private double _height;
	public double Height
	{
		get => _height;
		set { _height = value; OnPropertyChanged(nameof(Height)); }
	}

	private double _topMargin;
	public double TopMargin
	{
		get => _topMargin;
		set { _topMargin = value; OnPropertyChanged(nameof(TopMargin)); }
	}

	private double _adInfoWidth;
	public double AdInfoWidth
	{
		get => _adInfoWidth;
		set { _adInfoWidth = value; OnPropertyChanged(nameof(AdInfoWidth)); }
	}

	public ImageSource? AlbumImageBitmap { get; set; }

	public string FavouriteFilenameRed
	{
		get
		{
			var prefix = "/Images/";
			// The light theme uses the /ImagesDark/ folder, so a favourite album in the light
			// theme yields "/ImagesDark/isfavr.png".
			if (HeliumGlobal.Instance.UseLightTheme)
			{
				prefix = "/ImagesDark/";
			}

			if (IsFavourite)
			{
				return prefix + "isfavr.png";
			}

			return prefix + "isnfav.png";
		}
	}

	public double FavouriteOpacity
	{
		get
		{
			if (IsFavourite)
			{
				return 1.0;
			}
			return 0.5;
		}
	}

	public int AlbumInfoColumnWidth { get; set; }

	/// <summary>
	/// Copies field by field. Tracks, GroupedTracks, Expanded, Expandable, the bitmap and the
	/// layout sizes keep their current values.
	/// </summary>
	public void FromAlbum(HeliumAlbum source, int columnWidth)
	{
		AlbumId = source.AlbumId;
		AlbumImage = source.AlbumImage;
		AlbumLabel = source.AlbumLabel;
		AlbumName = source.AlbumName;
		AlbumArtist = source.AlbumArtist;
		AlbumSubtitle = source.AlbumSubtitle;
		TotalItems = source.TotalItems;
		TotalLength = source.TotalLength;
		TotalSize = source.TotalSize;
		ItemType = source.ItemType;
		ReleaseType = source.ReleaseType;
		ReleaseYear = source.ReleaseYear;
		TotalCds = source.TotalCds;
		AlbumPath = source.AlbumPath;
		PartOfSeries = source.PartOfSeries;
		AddedDate = source.AddedDate;
		AlbumVersion = source.AlbumVersion;
		IsFavourite = source.IsFavourite;
		Rating = source.Rating;
		AlbumInfoColumnWidth = columnWidth;
		AlbumGenre = source.AlbumGenre;
	}
}
