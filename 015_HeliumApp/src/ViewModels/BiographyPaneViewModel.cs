/*
 * Fills a side pane with details about the artist of the track that is playing now: picture, name,
 * a country line, dates, web page, group members, biography and a grouped list of that artist's
 * tracks and remixes. Update reads the player's current track, picks one of its artists by index
 * and looks that artist up in the artist cache. It gathers pictures and member names, sets every
 * bound property on the UI thread, then starts a background load of the artist's tracks and keeps
 * it in LoadTracksTask. The Previous and Next commands move the index through the track's artists
 * and run Update again without resetting it. SubscribeToEvents must be called before the
 * play-state flag and reloads after artist edits take effect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.Business.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using ZalreLia.Abstractions.Types;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

public class BiographyPaneViewModel : ViewModelBase, IEventAwareControl
{
	/// <summary>
	/// Takes its dependencies directly; the track and queue services are optional, and when either
	/// is null the track list or the queue commands do nothing. Unlike the parameterless
	/// constructor, it never reads HeliumGlobal, so IsPlaying and both collapse flags start out
	/// false.
	/// </summary>
	internal BiographyPaneViewModel(
		IArtistViewBusiness artistViewBusiness,
		IEventAggregator eventAggregator,
		Classes.BassHelpers.IBassPlayer bassPlayer,
		IImLog log,
		ITrackViewBusiness trackViewBusiness = null,
		IPlayQueueBusiness playQueueBusiness = null)
	{
		_player = bassPlayer;
		_artistViewBusiness = artistViewBusiness;
		_trackViewBusiness = trackViewBusiness;
		_playQueueBusiness = playQueueBusiness;
		_log = log;
		_eventAggregator = eventAggregator;
		// -1 means no artist has been resolved yet; NavigateToArtist and OnArtistUpdated treat it
		// as "nothing shown".
		ActiveArtistId = -1;

		InitCommands();
	}

	/// <summary>
	/// Resolves every service from ServiceLocator, takes the play state from the player and
	/// restores both section collapse states from the saved HeliumGlobal settings.
	/// </summary>
	public BiographyPaneViewModel()
	{
		_player = ServiceLocator.Instance.BassPlayer;
		_artistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
		_trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
		_playQueueBusiness = ServiceLocator.Instance.PlayQueueBusiness;
		_log = ServiceLocator.Instance.Log;
		_eventAggregator = ServiceLocator.Instance.EventAggregator;
		ActiveArtistId = -1;
		IsPlaying = !_player.IsStopped;

		InitCommands();

		// Setting these through the properties also picks the matching chevron glyph for each
		// section.
		AllTracksCollapsed = HeliumGlobal.Instance.BioCollapseAllTracks;
		BiographyCollapsed = HeliumGlobal.Instance.BioCollapseBiography;
	}

	#region Properties

	private readonly Classes.BassHelpers.IBassPlayer _player;
	private readonly IArtistViewBusiness _artistViewBusiness;
	private readonly ITrackViewBusiness _trackViewBusiness;
	private readonly IPlayQueueBusiness _playQueueBusiness;
	private readonly IImLog _log;
	private readonly IEventAggregator _eventAggregator;

	/// <summary>
	/// _artistIndex selects an entry in the current track's Artists list; _maxArtists is that
	/// list's count, captured only when Update resets the index, and both bound the Previous and
	/// Next commands.
	/// </summary>
	private int _artistIndex;
	private int _maxArtists;
	private bool _isPlaying;
	/// <summary>
	/// Set to the cache id on each successful Update and back to -1 at the start of every Update;
	/// EditArtistCommand uses ActiveArtist instead.
	/// </summary>
	private int ActiveArtistId { get; set; }
	private HeliumArtist ActiveArtist { get; set; }
	private string _activePicture;
	private string _artistName;
	private string _bornName;
	private string _artistFromCountry;
	private string _bornDate;
	private string _diedDate;
	private string _webPage;
	private string _ratingFile;
	private List<HeliumArtistDetailItem> _groupMembers;
	private bool _hasGroupMembers;
	private bool _hasBornName;
	private bool _hasBornDate;
	private bool _hasDiedDate;
	private bool _hasWebPage;
	private int _artistId;
	private string _biography;
	private ICollectionView _artistTracksView;
	private ObservableCollection<ArtistTrackItem> _artistTracks = new();
	private bool _hasArtistTracks;
	private bool _isLoadingTracks;
	private bool _allTracksCollapsed;
	private UserControls.GlyphTypes _allTracksExpanderImage;
	private bool _biographyCollapsed;
	private UserControls.GlyphTypes _biographyExpanderImage;
	/// <summary>
	/// The most recent track load started by Update; it starts out completed, so awaiting it before
	/// any Update returns at once.
	/// </summary>
	internal Task LoadTracksTask { get; private set; } = Task.CompletedTask;
	public bool IsPlaying
	{
		get { return _isPlaying; }
		set
		{
			_isPlaying = value;
			OnPropertyChanged(() => IsPlaying);
		}
	}

	public string ActivePicture
	{
		get { return _activePicture; }
		set
		{
			_activePicture = value;
			OnPropertyChanged(() => ActivePicture);
		}
	}

	public string ArtistName
	{
		get { return _artistName; }
		set
		{
			_artistName = value;
			OnPropertyChanged(() => ArtistName);
		}
	}

	public string BornName
	{
		get { return _bornName; }
		set
		{
			_bornName = value;
			OnPropertyChanged(() => BornName);
		}
	}

	public string ArtistFromCountry
	{
		get { return _artistFromCountry; }
		set
		{
			_artistFromCountry = value;
			OnPropertyChanged(() => ArtistFromCountry);
		}
	}

	public string BornDate
	{
		get { return _bornDate; }
		set
		{
			_bornDate = value;
			OnPropertyChanged(() => BornDate);
		}
	}

	public string DiedDate
	{
		get { return _diedDate; }
		set
		{
			_diedDate = value;
			OnPropertyChanged(() => DiedDate);
		}
	}

	public string WebPage
	{
		get { return _webPage; }
		set
		{
			_webPage = value;
			OnPropertyChanged(() => WebPage);
		}
	}

	public string RatingFile
	{
		get { return _ratingFile; }
		set
		{
			_ratingFile = value;
			OnPropertyChanged(() => RatingFile);
		}
	}

	public List<HeliumArtistDetailItem> GroupMembers
	{
		get
		{
			return _groupMembers;
		}
		set
		{
			_groupMembers = value;
			OnPropertyChanged(() => GroupMembers);
		}
	}

	public bool HasGroupMembers
	{
		get { return _hasGroupMembers; }
		set
		{
			_hasGroupMembers = value;
			OnPropertyChanged(() => HasGroupMembers);
		}
	}

	public bool HasBornName
	{
		get { return _hasBornName; }
		set
		{
			_hasBornName = value;
			OnPropertyChanged(() => HasBornName);
		}
	}

	public bool HasBornDate
	{
		get { return _hasBornDate; }
		set
		{
			_hasBornDate = value;
			OnPropertyChanged(() => HasBornDate);
		}
	}

	public bool HasDiedDate
	{
		get { return _hasDiedDate; }
		set
		{
			_hasDiedDate = value;
			OnPropertyChanged(() => HasDiedDate);
		}
	}

	public bool HasWebPage
	{
		get { return _hasWebPage; }
		set
		{
			_hasWebPage = value;
			OnPropertyChanged(() => HasWebPage);
		}
	}

	public int ArtistId
	{
		get { return _artistId; }
		set
		{
			_artistId = value;
			OnPropertyChanged(nameof(ArtistId));
		}
	}

	/// <summary>
	/// HTML text is turned into Markdown before it is stored; HasBiography is raised too because it
	/// is computed from the same field.
	/// </summary>
	public string Biography
	{
		get { return _biography; }
		set
		{
			_biography = HtmlToMarkdownConverter.IsHtml(value)
				? HtmlToMarkdownConverter.Convert(value)
				: value;
			OnPropertyChanged(() => Biography);
			OnPropertyChanged(() => HasBiography);
		}
	}

	public bool HasBiography => !string.IsNullOrEmpty(_biography);
	/// <summary>
	/// Each new collection gets its own grouped view, and HasArtistTracks is recomputed from the
	/// new count.
	/// </summary>
	public ObservableCollection<ArtistTrackItem> ArtistTracks
	{
		get => _artistTracks;
		private set
		{
			_artistTracks = value;
			ArtistTracksView = BuildGroupedView(value);
			OnPropertyChanged(() => ArtistTracks);
			HasArtistTracks = _artistTracks.Count > 0;
		}
	}

	public ICollectionView ArtistTracksView
	{
		get => _artistTracksView;
		private set
		{
			_artistTracksView = value;
			OnPropertyChanged(() => ArtistTracksView);
		}
	}

	/// <summary>
	/// The default view belongs to the source collection, so its group descriptions are cleared
	/// before the GroupLabel grouping is added; this gives the "Tracks" and "Remixes" headers.
	/// </summary>
	private static ICollectionView BuildGroupedView(ObservableCollection<ArtistTrackItem> items)
	{
		var view = CollectionViewSource.GetDefaultView(items);
		view.GroupDescriptions.Clear();
		view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ArtistTrackItem.GroupLabel)));
		return view;
	}

	public bool HasArtistTracks
	{
		get => _hasArtistTracks;
		private set
		{
			_hasArtistTracks = value;
			OnPropertyChanged(() => HasArtistTracks);
		}
	}

	public bool IsLoadingTracks
	{
		get => _isLoadingTracks;
		private set
		{
			_isLoadingTracks = value;
			OnPropertyChanged(() => IsLoadingTracks);
		}
	}
	#endregion

	#region Commands

	public RelayCommand OpenUrlCommand { get; private set; }
	public RelayCommand BrowseArtistCommand { get; private set; }
	public RelayCommand EditArtistCommand { get; private set; }
	public RelayCommand PreviousArtistCommand { get; private set; }
	public RelayCommand NextArtistCommand { get; private set; }
	public RelayCommand PlayNowCommand { get; private set; }
	public RelayCommand QueueNextCommand { get; private set; }
	public RelayCommand QueueLastCommand { get; private set; }
	public RelayCommand ToggleAllTracksCommand { get; private set; }
	public RelayCommand ToggleBiographyCommand { get; private set; }

	/// <summary>
	/// Collapsed shows ChevronDown and expanded shows ChevronUp; the glyph is updated before the
	/// change is raised.
	/// </summary>
	public bool AllTracksCollapsed
	{
		get => _allTracksCollapsed;
		set
		{
			_allTracksCollapsed = value;
			AllTracksExpanderImage = _allTracksCollapsed ? UserControls.GlyphTypes.ChevronDown : UserControls.GlyphTypes.ChevronUp;
			OnPropertyChanged(() => AllTracksCollapsed);
		}
	}

	public UserControls.GlyphTypes AllTracksExpanderImage
	{
		get => _allTracksExpanderImage;
		set
		{
			_allTracksExpanderImage = value;
			OnPropertyChanged(() => AllTracksExpanderImage);
		}
	}

	public bool BiographyCollapsed
	{
		get => _biographyCollapsed;
		set
		{
			_biographyCollapsed = value;
			BiographyExpanderImage = _biographyCollapsed ? UserControls.GlyphTypes.ChevronDown : UserControls.GlyphTypes.ChevronUp;
			OnPropertyChanged(() => BiographyCollapsed);
		}
	}

	public UserControls.GlyphTypes BiographyExpanderImage
	{
		get => _biographyExpanderImage;
		set
		{
			_biographyExpanderImage = value;
			OnPropertyChanged(() => BiographyExpanderImage);
		}
	}

	private void InitCommands()
	{
		// A failure to open the page is shown in a message box and is not thrown.
		OpenUrlCommand = new RelayCommand(_ =>
		{
			try
			{
				GeneralAppHelpers.OpenUrl(WebPage);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unable to open webpage. Message " + ex.Message);
			}
		});

		// The parameter must be an artist name string, or the cast throws; when the lookup finds
		// no artist, nothing opens.
		BrowseArtistCommand = new RelayCommand(async o =>
		{
			var a = await _artistViewBusiness.GetSpecificArtist((string)o);
			if (a != null)
			{
				GeneralAppHelpers.GetMainWindow.ShowArtistDetails(a.ArtistId, true);
			}
		});

		EditArtistCommand = new RelayCommand(async _ =>
		{
			if (ActiveArtist == null)
			{
				return;
			}
			// The artist editor; once saved, ArtistUpdatedEvent makes every view of the artist reload, this pane too
			// (OnArtistUpdated).
			var artistId = ActiveArtist.ArtistId;
			var dlg = new Features.EditArtist.NewEditArtistWindow();
			await dlg.Populate(artistId);
			// A cancelled or closed dialog publishes nothing, so no view reloads.
			if (dlg.ShowDialog() != true)
			{
				return;
			}
			await _eventAggregator.PublishAsync(new ArtistUpdatedEvent { ArtistId = artistId });
		});

		// Update(false) keeps the new index and the old _maxArtists; CanExecute keeps the index at
		// 0 or above. Example: a track with three artists gives _maxArtists 3, so Next is enabled
		// at index 0 and 1 and disabled at 2.
		PreviousArtistCommand = new RelayCommand(async _ =>
			{
				_artistIndex--;
				await Update(false);
			},
			() => _artistIndex > 0);

		NextArtistCommand = new RelayCommand(async _ =>
			{
				_artistIndex++;
				await Update(false);
			},
			() => _artistIndex < _maxArtists - 1);

		// The parameter is either an ArtistTrackItem row or a bare HeliumTrack, and any other type
		// makes the cast throw. The track is enqueued first, the queue view is told to refresh,
		// then the queue's ActiveTrack is played. If the party-mode unlock returns false, nothing
		// happens.
		PlayNowCommand = new RelayCommand(o =>
		{
			if (_playQueueBusiness == null) return;
			if (!GeneralAppHelpers.UnlockPartymode()) return;
			var track = o is ArtistTrackItem ati ? ati.Track : (HeliumTrack)o;
			_playQueueBusiness.EnqueueAndPlay([track]);
			_eventAggregator.Publish(new RefreshPlayqueueEvent());
			_player.PlayTrack(_playQueueBusiness.ActiveTrack, false, true);
		});

		// Puts the track right after the current one; it has the same null-service and party-mode
		// checks as PlayNow.
		QueueNextCommand = new RelayCommand(o =>
		{
			if (_playQueueBusiness == null) return;
			if (!GeneralAppHelpers.UnlockPartymode()) return;
			var track = o is ArtistTrackItem ati ? ati.Track : (HeliumTrack)o;
			_playQueueBusiness.EnqueueNext([track], true);
			_eventAggregator.Publish(new RefreshPlayqueueEvent());
		});

		// Appends the track at the end of the queue; unlike the two commands above, it does no
		// party-mode check.
		QueueLastCommand = new RelayCommand(o =>
		{
			if (_playQueueBusiness == null) return;
			var track = o is ArtistTrackItem ati ? ati.Track : (HeliumTrack)o;
			_playQueueBusiness.EnqueueLast([track], true);
			_eventAggregator.Publish(new RefreshPlayqueueEvent());
		});

		// Each toggle is saved to HeliumGlobal, so the next pane built with the parameterless
		// constructor opens in the same state.
		ToggleAllTracksCommand = new RelayCommand(_ =>
		{
			AllTracksCollapsed = !AllTracksCollapsed;
			HeliumGlobal.Instance.BioCollapseAllTracks = AllTracksCollapsed;
		});

		ToggleBiographyCommand = new RelayCommand(_ =>
		{
			BiographyCollapsed = !BiographyCollapsed;
			HeliumGlobal.Instance.BioCollapseBiography = BiographyCollapsed;
		});
	}

	/// <summary>
	/// Play-state changes refresh IsPlaying, and saved edits to the displayed artist rerun Update.
	/// </summary>
	public void SubscribeToEvents()
	{
		_eventAggregator.Subscribe<UpdateNowPlayingEvent>(OnUpdateNowPlaying);
		_eventAggregator.SubscribeAsync<ArtistUpdatedEvent>(OnArtistUpdated);
	}

	/// <summary>
	/// Does nothing until an Update has resolved an artist from the cache.
	/// </summary>
	public void NavigateToArtist()
	{
		if (ActiveArtistId != -1)
		{
			GeneralAppHelpers.GetMainWindow.ShowArtistDetails(ActiveArtistId, true);
		}
	}

	#endregion Commands

	#region Methods

	/// <summary>
	/// Only reads the pixel size: DelayCreation avoids decoding the whole image. It returns null
	/// for an empty name or when the URI or image can't be read, and logs the latter.
	/// </summary>
	private NowPlayingPicture GetPictureWithInfo(string filename, ImPictureTypes pictureType, bool fromTags)
	{
		if (string.IsNullOrEmpty(filename)) return null;
		var item = new NowPlayingPicture
		{
			Filename = filename,
			PictureType = pictureType,
			FromTags = fromTags
		};
		try
		{
			var bitmapFrame = BitmapFrame.Create(new Uri(filename), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
			item.Width = bitmapFrame.PixelWidth;
			item.Height = bitmapFrame.PixelHeight;
			return item;
		}
		catch (Exception ex)
		{
			_log.Warning("GetPictureWithInfoError: " + ex.Message + " file:" + filename + " st:" + ex.StackTrace);
			return null;
		}
	}

	/// <summary>
	/// The artist's own picture is added first, and tag pictures follow, so Update, which takes the
	/// first entry, prefers the artist picture over any embedded art.
	/// </summary>
	private List<NowPlayingPicture> GetPictures(HeliumArtist artist, string filename)
	{
		var picList = new List<NowPlayingPicture>();

		try
		{
			if (artist != null && File.Exists(artist.ArtistPicturePath))
			{
				var pic = GetPictureWithInfo(artist.ArtistPicturePath, ImPictureTypes.Artist, false);
				picList.Add(pic);
			}
		}
		catch (Exception ex)
		{
			// If the artist-picture step throws, tag pictures are not tried at all.
			_log.Warning("Error in GetPictures: " + ex.Message);
			return picList;
		}

		try
		{
			// The outer catch covers creating the tag reader, and the inner one covers loading and
			// saving; pictures added before an inner failure are kept.
			var tl = AudioFileFactory.GetInstance(false);
			try
			{
				tl.LoadFile(filename, false);
				if (tl.Pictures != null && tl.Pictures.Count > 0)
				{
					foreach (var poPicture in tl.Pictures)
					{
						// Each embedded picture is written to a file, and the returned path is
						// what gets measured and shown.
						var picName = poPicture.SaveToFile("");
						var pic = GetPictureWithInfo(picName, poPicture.PictureType, true);
						if (pic != null)
						{
							picList.Add(pic);
						}
					}
				}
			}
			catch (Exception ex)
			{
				_log.Warning("Bio: " + ex.Message + " st:" + ex.StackTrace);
			}
		}
		catch (Exception ex)
		{
			_log.Warning("GetPictures AudioFactory error: " + ex.Message);
		}

		return picList;
	}

	/// <summary>
	/// With clearArtistIndex true, Update goes back to the track's first artist and recounts its
	/// artists; with false, it keeps the index chosen by Previous or Next. It returns early when
	/// nothing is playing or the artist isn't in the cache, and in that case the bound fields keep
	/// the previous artist's values.
	/// </summary>
	public async Task Update(bool clearArtistIndex)
	{
		try
		{
			var track = _player.CurrentTrack;
			if (track == null)
			{
				return;
			}

			if (clearArtistIndex)
			{
				_artistIndex = 0;
				_maxArtists = track.Artists?.Count ?? 0;
			}

			ActiveArtistId = -1;
			// Falls back to the track's single Artist string when the Artists list is null or
			// empty. Example: Artists ["A","B"] at index 1 gives "B".
			var activeArtistName = (track.Artists != null && track.Artists.Count > 0)
				? track.Artists[_artistIndex].Name
				: track.Artist;

			var artist = _artistViewBusiness.GetArtistByNameFromCache(activeArtistName);
			if (artist == null)
			{
				return;
			}

			ActiveArtistId = artist.ArtistId;
			var pics = GetPictures(artist, track.FullFilename);
			// Member names that aren't in the artist cache are skipped; the rest are sorted by
			// name later, on the UI thread.
			var memberNames = await _artistViewBusiness.GetArtistRelationNamesAsync(
				artist.ArtistId, HeliumRelationTypes.GroupMembers);
			var members = new List<HeliumArtistDetailItem>();
			foreach (var memberName in memberNames)
			{
				var memberArtist = _artistViewBusiness.GetArtistByNameFromCache(memberName);
				if (memberArtist == null)
				{
					continue;
				}
				members.Add(new HeliumArtistDetailItem
				{
					ArtistId = memberArtist.ArtistId,
					Name = memberName
				});
			}

			ActiveArtist = artist;
			ArtistId = artist.ArtistId;
			// Every bound property is set inside one UI-thread call. HasGroupMembers reads
			// _groupMembers after GroupMembers has been set in that same call, so it counts the
			// new list.
			GeneralAppHelpers.InvokeOnUiThread(() =>
			{
				var pic = pics.FirstOrDefault();
				ActivePicture = pic?.Filename ?? Converters.DefaultImageProvider.GetDefaultImagePath(Helium.Abstractions.Interfaces.Helpers.ImageCacheType.Artist);
				ArtistName = artist.ArtistName;
				BornName = artist.BornName;
				GroupMembers = members.OrderBy(x => x.Name).ToList();
				// Built from translated words: "Artist" or "Group", then "From" in lower case,
				// then the country, or the "UnknownCountry" text when the country is empty.
				var fromCountry = new StringBuilder();
				fromCountry.Append(artist.IsArtist ? TranslationHelper.GetString("Artist") : TranslationHelper.GetString("Group"));
				fromCountry.Append(' ');
				fromCountry.Append(TranslationHelper.GetString("From").ToLowerInvariant());
				fromCountry.Append(' ');
				fromCountry.Append(string.IsNullOrEmpty(artist.Country) ? TranslationHelper.GetString("UnknownCountry") : artist.Country);
				ArtistFromCountry = fromCountry.ToString();
				var born = artist.IsArtist ? TranslationHelper.GetString("Borned") : TranslationHelper.GetString("Formed");
				// The prefix is set even when the formatted date is empty; the Has flag is what
				// hides the line then.
				BornDate = born + " " + artist.FormattedFormedString;
				HasBornDate = !string.IsNullOrEmpty(artist.FormattedFormedString);
				var died = artist.IsArtist ? TranslationHelper.GetString("Died") : TranslationHelper.GetString("Disbanded");
				DiedDate = died + " " + artist.FormattedDisbandedString;
				HasDiedDate = !string.IsNullOrEmpty(artist.FormattedDisbandedString);
				WebPage = artist.ArtistUrl;
				RatingFile = artist.RatingFilename;
				HasGroupMembers = _groupMembers.Count > 0;
				HasBornName = !string.IsNullOrEmpty(artist.BornName);
				HasWebPage = !string.IsNullOrEmpty(WebPage);

				// The biography is not stored in Biography here; it is handed to RefreshBioAction,
				// and it is dropped if no action is set.
				if (RefreshBioAction != null)
					RefreshBioAction(artist.Biography);
			});
			// Started after the UI update is queued and not awaited here; tests or callers can
			// await LoadTracksTask.
			LoadTracksTask = LoadArtistTracksAsync(activeArtistName);
		}
		catch (Exception ex)
		{
			_log.Warning("Error in Update: " + ex.Message);
		}
	}

	public Action<string> RefreshBioAction { get; set; }

	/// <summary>
	/// Queries the tracks on the thread pool. The artist's own tracks are sorted by title, and
	/// remixes by artist then title, both ignoring case in the current culture. Both lists are
	/// joined into a new collection, so the grouped view is rebuilt. On failure, only the loading
	/// flag is cleared and the old list stays.
	/// </summary>
	private async Task LoadArtistTracksAsync(string artistName)
	{
		if (_trackViewBusiness == null)
		{
			return;
		}

		try
		{
			GeneralAppHelpers.InvokeOnUiThread(() => IsLoadingTracks = true);
			var (artistTracks, remixTracks) = await Task.Run(() =>
				_trackViewBusiness.AllTracksFromArtistGrouped(artistName, true));
			GeneralAppHelpers.InvokeOnUiThread(() =>
			{
				var items = artistTracks
					.OrderBy(t => t.AggregatedTitleString, StringComparer.CurrentCultureIgnoreCase)
					.Select(t => new ArtistTrackItem { Track = t, GroupLabel = "Tracks", GroupOrder = 0 })
					.Concat(
						remixTracks
							.OrderBy(t => t.Artist, StringComparer.CurrentCultureIgnoreCase)
							.ThenBy(t => t.AggregatedTitleString, StringComparer.CurrentCultureIgnoreCase)
							.Select(t => new ArtistTrackItem { Track = t, GroupLabel = "Remixes", GroupOrder = 1 }));
				ArtistTracks = new ObservableCollection<ArtistTrackItem>(items);
				IsLoadingTracks = false;
			});
		}
		catch (Exception ex)
		{
			_log.Warning("Error loading artist tracks for biography pane: " + ex.Message);
			GeneralAppHelpers.InvokeOnUiThread(() => IsLoadingTracks = false);
		}
	}

	#endregion Methods

	#region Event handlers
	/// <summary>
	/// Stopped means not playing; any other player state counts as playing.
	/// </summary>
	private void OnUpdateNowPlaying(UpdateNowPlayingEvent data)
	{
		IsPlaying = !_player.IsStopped;
	}

	/// <summary>
	/// Events for other artists are ignored; Update(false) keeps whichever of the track's artists
	/// is currently selected.
	/// </summary>
	private async Task OnArtistUpdated(ArtistUpdatedEvent data)
	{
		if (data.ArtistId != ActiveArtistId)
		{
			return;
		}

		await Update(false);
	}
	#endregion Event handlers
}
