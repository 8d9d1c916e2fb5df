/*
 * Shows the tracks played on a chosen date in a grid bound to a PlayedThisDayVm that the control
 * creates once and keeps. Refresh loads the date into the view model, sets the header and
 * renumbers and rebinds the grid, then records the active view type and clears the status bar.
 * Double-clicking a row plays its track through the shared play queue service, and opening the
 * context menu first adjusts the selection. UnloadContent clears only the selection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.ViewModels;
using Helium.App.Helpers;
using Helium.App.Types;
using Helium.App.Classes;

using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.UserControls.Views
{
	/// <summary>
	/// The played-on-this-day page NavigationService shows (the older PlayedThisDayPage as a user control).
	/// </summary>
	public partial class PlayedThisDayUserControl : UserControl, IStatusbar, IContentUnloader
	{
		#region Declarations

		/// <summary>
		/// Created with the control and never replaced, so the DataContext bindings and
		/// StatusbarText always read the same instance.
		/// </summary>
		private readonly PlayedThisDayVm _vm = new PlayedThisDayVm();
		#endregion
		public PlayedThisDayUserControl()
		{
			InitializeComponent();
			DataContext = _vm;
		}

		public void Refresh(DateTime date)
		{
            _vm.Refresh(date);

            // The long date format follows the current culture.
            HeaderText.Text =  "Played " + date.ToLongDateString();

            Rebind();

		    GlobalViewStates.ActiveViewType = ViewTypes.PlayedOnThisDay;
		    GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
		}

        public void Rebind()
        {
            // Numbers each row from zero in the grid's current item order, so three rows get Index
            // 0, 1 and 2. Every item must be a HeliumTrack or the cast in the loop throws.
            var i = 0;
            foreach (HeliumTrack track in RadGridView.Items)
            {
                track.Index = i++;
            }
            RadGridView.Rebind();
        }

        #region Control events

        private void RadGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Right-button double clicks do nothing here.
            if (e.ChangedButton == MouseButton.Right) return;

            var data = (HeliumTrack)RadGridView.SelectedItem;
            if (data != null)
            {
                var service = ServiceLocator.Instance.PlayQueueBusiness;
                // The row's PlayQueueIndex moves the queue, and the player then plays the
                // service's ActiveTrack rather than the row object itself.
                service.SetActivePlayQueueIndex(data.PlayQueueIndex);
                ServiceLocator.Instance.BassPlayer.PlayTrack(service.ActiveTrack);
                Rebind();
            }
        }

        private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            // With Shift held, the right-clicked row joins the selection. Without Shift, an
            // unselected row replaces the selection, while a row that is already selected keeps a
            // multi-row selection so the menu acts on all of those rows.
            var item = RadContextMenu.GetClickedElement<GridViewRow>();
            if (item != null)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    RadGridView.SelectedItems.Add(item.Item);
                }
                else if (!(RadGridView.SelectedItems.Contains(item.Item)))
                {
                    RadGridView.SelectedItem = item.Item;
                }
            }
        }
        #endregion

        #region Interface members

        /// <summary>
        /// The view model's track count, followed by two translated words.
        /// </summary>
        public string StatusbarText => string.Format("{0} {1} {2}", _vm.Tracks.Count,
            TranslationHelper.GetString("TracksLower", StringCasing.Normal),
            TranslationHelper.GetString("ShownLower", StringCasing.Normal));

        /// <summary>
        /// The tracks stay, so the page shows its previous day when it is shown again without a
        /// date; only the selection is dropped.
        /// </summary>
        public void UnloadContent()
        {
            RadGridView.SelectedItems.Clear();
        }

        #endregion
    }
}
