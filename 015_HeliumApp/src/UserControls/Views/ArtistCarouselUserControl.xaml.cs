/*
 * Shows the view model's artists in a Telerik RadCarousel and lets the user switch between a
 * curved carousel layout and a flat layout. The layout settings (flat mode, skew, items per page,
 * thumbnail size) are read from and written back to HeliumGlobal.Instance. InitControl must run
 * first: it sets ViewModel, resolves the panel and hooks the Loaded handler, and SetFlowView,
 * SetArtistData and the event handlers all dereference ViewModel. Callers report the centered
 * artist through SetActiveArtist. That value gates the context menus and double-click, and its
 * index drives animation timing. Scroll changes are debounced and then published as an
 * ArtistCarouselChangedEvent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;
using MenuBuilder = Helium.App.Helpers.MenuBuilder;
using ArtistViewHelpers = Helium.App.Views.ArtistViewHelpers;

namespace Helium.App.UserControls.Views;

public partial class ArtistCarouselUserControl : UserControl
{
	/// <summary>
	/// Set only through SetActiveArtist. It is compared by ArtistId in the menu and double-click
	/// handlers, and its index in Artists drives animation duration and position restoring.
	/// </summary>
	private HeliumArtist _activeArtist;
	public RadCarouselPanel CarouselPanel
	{
		// Resolved lazily from the carousel's Panel. Because of ??=, a null result (Panel not yet
		// a RadCarouselPanel) is looked up again on the next read.
		get => _carouselPanel ??= sampleRadCarousel.Panel as RadCarouselPanel;
		set => _carouselPanel = value;
	}
	private RadCarouselPanel _carouselPanel;
	/// <summary>
	/// Characters typed so far for type-to-jump; cleared each time the search timer fires.
	/// </summary>
	private string _carouselSearchExpr;
	/// <summary>
	/// Created on the first key press and reused afterwards.
	/// </summary>
	private DispatcherTimer _carouselFilterTimer;
	/// <summary>
	/// Found in the Loaded handler; ReleaseResources detaches its ScrollChanged handler.
	/// </summary>
	private ScrollViewer _carouselScrollViewer;
	private bool CarouselInitiated { get; set; }
	/// <summary>
	/// Loaded can fire more than once, so this flag keeps ScrollChanged from being subscribed
	/// twice; CarouselInitiated does the same for InitCarousel.
	/// </summary>
	private bool CarouselEventsInitiated { get; set; }

	/// <summary>
	/// Replaced on every scroll change and set to null after it fires, so it can be null here.
	/// </summary>
	private DispatcherTimer _carouselChangedTimer = new();

	public ArtistCarouselUserControl()
	{
		InitializeComponent();
	}
	private ArtistViewVm ViewModel { get; set; }

	public void ReleaseResources()
	{
		if (_carouselScrollViewer != null)
			_carouselScrollViewer.ScrollChanged -= CarouselScrollViewer_ScrollChanged;
	}

	public void SetActiveArtist(HeliumArtist artist)
	{
		_activeArtist = artist;
	}
	public void SetFlowView()
	{
		ViewModel.ViewMode = ViewModes.Flow;
		if (HeliumGlobal.Instance.CarouselFlatMode)
		{
			ApplyFlatMode();
		}
		else
		{
			ApplyCarouselMode();
		}

		HeliumGlobal.Instance.ArtistsViewMode = ViewModes.Flow;
	}
	public void InitControl(ArtistViewVm vm)
	{
		ViewModel = vm;
		CarouselPanel = sampleRadCarousel.Panel as RadCarouselPanel;
		InitCarousel();

		// handledEventsToo makes double clicks reach the handler even when the carousel's items
		// mark the event handled.
		sampleRadCarousel.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnCarouselItemDoubleClick), handledEventsToo: true);
	}
	public HeliumArtist GetActiveFromContainer()
	{
		// Returns null when the top container is not a RadRowItem.
		return (HeliumArtist)(CarouselPanel.TopContainer as RadRowItem)?.Item;
	}

	public void SetArtistData()
	{
		sampleRadCarousel.ItemsSource = ViewModel.Artists;
		if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
		{
			CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);
		}
	}
	/// <summary>
	/// Same as SetArtistData, except that a failure while scrolling to the first item is logged
	/// instead of thrown.
	/// </summary>
	public void UpdateData()
	{
		sampleRadCarousel.ItemsSource = ViewModel.Artists;
		try
		{
			if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
			{
				CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);
			}
		}
		catch (Exception e)
		{
			ServiceLocator.Instance.Log.Warning("Error in UpdateData: " + e.Message);
		}
	}
	public void BringDataItemIntoView(HeliumArtist artist)
	{
		sampleRadCarousel.BringDataItemIntoView(artist);
	}
	public void BringDataItemIntoView(int index)
	{
		// An empty list or an out-of-range index is ignored.
		if (sampleRadCarousel.Items != null && index >= 0 && index < sampleRadCarousel.Items.Count)
		{
			sampleRadCarousel.BringDataItemIntoView(sampleRadCarousel.Items[index]);
		}
	}

	/// <summary>
	/// Each stop maps a fraction of the path to a value, and the stops peak at 0.5 (opacity 1.0,
	/// scale 1.1). Skew goes 10, 15, 0, -15, -10, so items on either side of 0.5 tilt in opposite
	/// directions.
	/// </summary>
	public void SetCarouselData()
	{
		CarouselPanel.ItemsPerPage = HeliumGlobal.Instance.CarouselItems;
		CarouselPanel.SkewAngleYStops = new PathStopCollection
		{
			new PathStop
			{
				PathFraction = 0.15,
				Value = 10.0
			},
			new PathStop
			{
				PathFraction = 0.4,
				Value = 15.0
			},
			new PathStop
			{
				PathFraction = 0.5,
				Value = 0.0
			},
			new PathStop
			{
				PathFraction = 0.6,
				Value = -15.0
			},
			new PathStop
			{
				PathFraction = 0.85,
				Value = -10.0
			}
		};
		CarouselPanel.OpacityStops = new PathStopCollection
		{
			new PathStop
			{
				PathFraction = 0.05,
				Value = 0.1
			},
			new PathStop
			{
				PathFraction = 0.10,
				Value = 0.2
			},

			new PathStop
			{
				PathFraction = 0.25,
				Value = 0.3
			},
			new PathStop
			{
				PathFraction = 0.45,
				Value = 0.45
			},
			new PathStop
			{
				PathFraction = 0.5,
				Value = 1.0
			},
			new PathStop
			{
				PathFraction = 0.55,
				Value = 0.45
			},
			new PathStop
			{
				PathFraction = 0.75,
				Value = 0.3
			},
			new PathStop
			{
				PathFraction = 0.9,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.95,
				Value = 0.1
			}

		};
		CarouselPanel.ScaleStops = new PathStopCollection
		{
			new PathStop
			{
				PathFraction = 0.1,
				Value = 0.5
			},

			new PathStop
			{
				PathFraction = 0.27,
				Value = 0.55
			},
			new PathStop
			{
				PathFraction = 0.35,
				Value = 0.6
			},

			new PathStop
			{
				PathFraction = 0.5,
				Value = 1.1
			},
			new PathStop
			{
				PathFraction = 0.65,
				Value = 0.6
			},
			new PathStop
			{
				PathFraction = 0.73,
				Value = 0.55
			},
			new PathStop
			{
				PathFraction = 0.9,
				Value = 0.4
			}
		};

	}
	public void ApplyCarouselMode()
	{
		HeliumGlobal.Instance.CarouselFlatMode = false;
		SetCarouselData();
		CarouselPanel.ItemsPerPage = HeliumGlobal.Instance.CarouselItems;
		CarouselPanel.IsScalingEnabled = true;
		// Skew follows the user setting here, while flat mode forces it off.
		CarouselPanel.IsSkewAngleYEnabled = HeliumGlobal.Instance.CarouselSkew;
		// Zero padding undoes the large negative padding that flat mode applies.
		CarouselPanel.PathPadding = new Thickness(0);
		CarouselPanel.Background = StyleHelper.BgDetailsGradientBrush;
		CarouselPanel.OpacityStops = new PathStopCollection
		{
			new PathStop
			{
				PathFraction = 0.05,
				Value = 0.1
			},
			new PathStop
			{
				PathFraction = 0.10,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.25,
				Value = 0.3
			},
			new PathStop
			{
				PathFraction = 0.45,
				Value = 0.45
			},
			new PathStop
			{
				PathFraction = 0.5,
				Value = 1.0
			},
			new PathStop
			{
				PathFraction = 0.55,
				Value = 0.45
			},
			new PathStop
			{
				PathFraction = 0.75,
				Value = 0.3
			},
			new PathStop
			{
				PathFraction = 0.9,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.95,
				Value = 0.1
			}

		};

	}
	public void ApplyFlatMode()
	{
		HeliumGlobal.Instance.CarouselFlatMode = true;
		SetCarouselData();
		CarouselPanel.ItemsPerPage = 31;
		CarouselPanel.IsScalingEnabled = false;
		CarouselPanel.IsSkewAngleYEnabled = false;
		// Larger thumbnails get more negative padding: Large -4000, Medium -3000, anything else
		// -2000.
		var padding = HeliumGlobal.Instance.ThumbnailSize switch
		{
			ThumbnailSize.Large => -4000,
			ThumbnailSize.Medium => -3000,
			_ => -2000
		};
		CarouselPanel.PathPadding = new Thickness(padding);
		CarouselPanel.Background = StyleHelper.FlatBgDetailsGradientBrush;
		// Side items stay at 0.2 opacity instead of grading up to 0.45, so only the stop at 0.5 is
		// fully opaque.
		CarouselPanel.OpacityStops = new PathStopCollection
		{
			new PathStop
			{
				PathFraction = 0.05,
				Value = 0.1
			},
			new PathStop
			{
				PathFraction = 0.10,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.25,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.45,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.5,
				Value = 1.0
			},
			new PathStop
			{
				PathFraction = 0.55,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.75,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.9,
				Value = 0.2
			},
			new PathStop
			{
				PathFraction = 0.95,
				Value = 0.1
			}

		};

	}

	private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
	{
		var menu = (RadContextMenu)e.Source;

		// The menu's Tag holds an artist id. Opening is cancelled for any artist other than the
		// active one.
		if ((int)menu.Tag != _activeArtist.ArtistId)
		{
			e.Handled = true;
			return;
		}

		MenuBuilder.BuildArtistsMenu(menu, MenuClickHandler, true, false);
	}


	/// <summary>
	/// The menu item's Tag is an int command id, passed together with the active artist.
	/// </summary>
	private async void MenuClickHandler(object sender, RadRoutedEventArgs e)
	{
		if (sender is not RadMenuItem menuItem) return;
		await ArtistViewHelpers.HandleMenuCommand((int)menuItem.Tag, ViewModel, _activeArtist);
	}

	private void SampleRadCarousel_OnSelectionChanging(object sender, SelectionChangingEventArgs e)
	{
		if (e.AddedItems == null || e.AddedItems.Count == 0) return;
		var selectedArtist = (HeliumArtist)e.AddedItems[0];

		var index = ViewModel.Artists.IndexOf(selectedArtist);

		// Animation duration scales with the jump distance. For example, active index 10 and new
		// index 14 give delta 4, so 200 ms; a delta of 0 or 12 and above gives 375 ms. If the
		// active artist is missing, IndexOf returns -1 and the delta becomes index + 1.
		var indexDelta = Math.Abs(ViewModel.Artists.IndexOf(_activeArtist) - index);

		var res = indexDelta switch
		{
			1 => 75,
			>= 2 and <= 3 => 150,
			>= 4 and <= 7 => 200,
			>= 8 and <= 11 => 250,
			_ => 375
		};

		CarouselPanel.ItemsMovementAnimationDuration = TimeSpan.FromMilliseconds(res);

	}
	private void SampleRadCarousel_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
	{
		// Wheel scrolling uses a fixed 150 ms, overriding the value set on selection.
		CarouselPanel.ItemsMovementAnimationDuration = TimeSpan.FromMilliseconds(150);
	}
	private void OnCarouselItemDoubleClick(object sender, RoutedEventArgs e)
	{
		if (((e.OriginalSource) as FrameworkElement)?.ParentOfType<CarouselItem>() is not { } borderedItem) return;
		// Details open only when the clicked item's ArtistId matches the active artist.
		if (borderedItem is RadRowItem { Item: HeliumArtist item } && _activeArtist != null && item != null && item.ArtistId == _activeArtist.ArtistId)
		{
			GeneralAppHelpers.GetMainWindow.ShowArtistDetails(item.ArtistId, true);
		}
	}
	private void SampleRadCarousel_OnKeyDown(object sender, KeyEventArgs e)
	{
		// Digit keys map to their characters; every other key adds its Key enum name, so letter
		// keys add one letter and keys like Space add "Space". For example, pressing B then E
		// gives "BE".
		var keyValue = _carouselSearchExpr + e.Key switch
		{
			Key.D0 or Key.NumPad0 => "0",
			Key.D1 or Key.NumPad1 => "1",
			Key.D2 or Key.NumPad2 => "2",
			Key.D3 or Key.NumPad3 => "3",
			Key.D4 or Key.NumPad4 => "4",
			Key.D5 or Key.NumPad5 => "5",
			Key.D6 or Key.NumPad6 => "6",
			Key.D7 or Key.NumPad7 => "7",
			Key.D8 or Key.NumPad8 => "8",
			Key.D9 or Key.NumPad9 => "9",
			_ => e.Key.ToString()
		};

		_carouselSearchExpr = keyValue;
		if (_carouselFilterTimer == null)
		{
			// When the 850 ms timer fires, it jumps to the first artist whose name starts with the
			// typed text (case-insensitive in the current culture), then clears the text whether
			// or not a match was found.
			_carouselFilterTimer = GetTimer(850);

			_carouselFilterTimer.Tick += (_, _) =>
			{
				_carouselFilterTimer.Stop();
				var item = ViewModel.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(_carouselSearchExpr, StringComparison.CurrentCultureIgnoreCase));
				if (item != null)
				{
					var i = ViewModel.Artists.IndexOf(item);
					// Relies on Items having the same order as ViewModel.Artists, which is its
					// ItemsSource.
					CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[i]);
				}
				_carouselSearchExpr = string.Empty;
			};
		}

		_carouselFilterTimer.Start();
	}
	private static DispatcherTimer GetTimer(int delay)
	{
		// The delay argument is in milliseconds.
		return new DispatcherTimer
		{
			Interval = new TimeSpan(0, 0, 0, 0, delay)
		};
	}

	private void CarouselRadContextMenu_OnOpening(object? sender, RadRoutedEventArgs e)
	{
		FlatModeItem.IsChecked = HeliumGlobal.Instance.CarouselFlatMode;
		SkewMenuItem.IsChecked = HeliumGlobal.Instance.CarouselSkew;
		Items15.IsChecked = HeliumGlobal.Instance.CarouselItems == 15;
		Items23.IsChecked = HeliumGlobal.Instance.CarouselItems == 23;
		Items31.IsChecked = HeliumGlobal.Instance.CarouselItems == 31;
		Items39.IsChecked = HeliumGlobal.Instance.CarouselItems == 39;
		// Item counts and skew are disabled in flat mode because flat mode fixes 31 items per page
		// and turns skew off.
		Items15.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
		Items23.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
		Items31.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
		Items39.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
		SkewMenuItem.IsEnabled = !HeliumGlobal.Instance.CarouselFlatMode;
	}
	private void SkewRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
	{
		HeliumGlobal.Instance.CarouselSkew = !HeliumGlobal.Instance.CarouselSkew;
		CarouselPanel.IsSkewAngleYEnabled = HeliumGlobal.Instance.CarouselSkew;
	}
	private void SetNumberOfItemsRadMenuItem_OnClick(object? sender, RadRoutedEventArgs e)
	{
		// The index is taken before the change so the active artist can be brought back into view
		// afterwards.
		var index = ViewModel.Artists.IndexOf(_activeArtist);

		// The menu item's Tag must be a numeric string; int.Parse throws otherwise.
		var value = int.Parse((string)((RadMenuItem)sender).Tag);
		CarouselPanel.ItemsPerPage = value;
		HeliumGlobal.Instance.CarouselItems = value;
		if (index >= 0)
		{
			CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[index]);
		}
	}
	private void RadMenuItem_OnClick(object? sender, RadRoutedEventArgs e)
	{
		// Toggles between the two layouts; each Apply method stores the new mode globally.
		if (HeliumGlobal.Instance.CarouselFlatMode)
		{
			ApplyCarouselMode();
		}
		else
		{
			ApplyFlatMode();
		}
	}

	private void InitCarousel()
	{
		if (CarouselInitiated)
			return;

		// Reflection settings are applied only once, guarded by CarouselInitiated.
		sampleRadCarousel.ReflectionSettings.Visibility = Visibility.Visible;
		sampleRadCarousel.ReflectionSettings.Opacity = 0.15;
		sampleRadCarousel.ReflectionSettings.OffsetY = -15;
		sampleRadCarousel.ReflectionSettings.HeightOffset = -0.6;


		sampleRadCarousel.Loaded += (sender, _) =>
		{
			if (CarouselEventsInitiated)
				return;

			CarouselEventsInitiated = true;

			// Takes the first ScrollViewer in the carousel's visual tree; if none is found, no
			// scroll handling is attached.
			_carouselScrollViewer = (sender as RadCarousel)?.ChildrenOfType<ScrollViewer>().FirstOrDefault();

			if (_carouselScrollViewer != null)
				_carouselScrollViewer.ScrollChanged += CarouselScrollViewer_ScrollChanged;
		};

		CarouselInitiated = true;
	}
	private void CarouselScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs eventArgs)
	{
		if (sampleRadCarousel.Items != null && sampleRadCarousel.Items.Count > 0)
		{
			// Within 4 px of either end, when the top container is already the first or last item,
			// that item is brought into view again.
			if (eventArgs.HorizontalOffset < 4 && (CarouselPanel.TopContainer as CarouselItem)?.Item == sampleRadCarousel.Items[0])
			{
				CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[0]);
			}

			if (eventArgs.HorizontalOffset > (_carouselScrollViewer.ScrollableWidth - 4) && (CarouselPanel.TopContainer as CarouselItem)?.Item == sampleRadCarousel.Items[sampleRadCarousel.Items.Count - 1])
			{
				CarouselPanel.BringDataItemIntoView(sampleRadCarousel.Items[sampleRadCarousel.Items.Count - 1]);
			}

			// Each scroll change stops the pending timer and starts a new 450 ms one, so the event
			// is published once scrolling has paused for 450 ms.
			_carouselChangedTimer?.Stop();
			_carouselChangedTimer = GetTimer(450);
			_carouselChangedTimer.Tick += (_, _) =>
			{
				if (CarouselPanel != null)
				{
					try
					{
						// PublishAsync is not awaited, so this catch sees only exceptions thrown
						// before it returns.
						ServiceLocator.Instance.EventAggregator.PublishAsync(new ArtistCarouselChangedEvent());
					}
					catch (NullReferenceException)
					{
						ServiceLocator.Instance.Log.Warning("CarouselChange was null");
					}
				}

				_carouselChangedTimer.Stop();
				// Cleared so the next scroll change builds a fresh timer; the ?. above handles the
				// null.
				_carouselChangedTimer = null;

			};
			_carouselChangedTimer.Start();
		}
	}
}
