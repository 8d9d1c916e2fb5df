using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The play queue page: the queued tracks as the play-queue business holds them, their order and removal. The page
    /// moves the selected rows itself (<see cref="IPlayqueuePage"/>) and hands the row indexes to
    /// <see cref="MoveItemsUp"/>/<see cref="MoveItemsDown"/>.
    /// </summary>
    public class PlayQueueVm : ViewModelBase
    {
        private readonly IPlayqueuePage _page;
        private ObservableCollection<HeliumTrack> _tracks;
        private bool _genreIsSingleLine = HeliumGlobal.Instance.GenreIsSingleLine;

        private static IPlayQueueBusiness PlayQueueBusiness => ServiceLocator.Instance.PlayQueueBusiness;

        public RadGridView GridView { get; set; }

        public RelayCommand MoveUpCommand { get; }
        public RelayCommand MoveDownCommand { get; }
        public RelayCommand RemoveCommand { get; }
        public RelayCommand RemoveAllCommand { get; }

        public PlayQueueVm(IPlayqueuePage page)
        {
            _page = page;
            MoveUpCommand = new RelayCommand(_ => _page.MoveSelectedUp(), () => Tracks != null && Tracks.Count > 1);
            MoveDownCommand = new RelayCommand(_ => _page.MoveSelectedDown(), () => Tracks != null && Tracks.Count > 1);
            RemoveCommand = new RelayCommand(RemoveExecute, () => GridView != null && GridView.SelectedItems.Count > 0);
            RemoveAllCommand = new RelayCommand(_ =>
            {
                PlayQueueBusiness.ClearPlayQueue();
                Refresh();
            }, () => Tracks != null && Tracks.Count > 0);
            Refresh();
        }

        public ObservableCollection<HeliumTrack> Tracks
        {
            get { return _tracks; }
            set { _tracks = value; OnPropertyChanged(() => Tracks); }
        }

        public bool GenreIsSingleLine
        {
            get { return _genreIsSingleLine; }
            set { _genreIsSingleLine = value; OnPropertyChanged(() => GenreIsSingleLine); }
        }

        /// <summary>Reads the queue again from the business.</summary>
        public void Refresh()
        {
            Tracks = new ObservableCollection<HeliumTrack>(PlayQueueBusiness.GetPlayQueue());
        }

        /// <summary>Takes the stored data of one track into the queue again.</summary>
        public void RefreshTrack(int detailId)
        {
            PlayQueueBusiness.UpdateSpecificTrack(detailId);
            Refresh();
        }

        public void MoveItemsUp(List<int> selectedIndexes)
        {
            PlayQueueBusiness.MoveItemsUp(selectedIndexes);
            Refresh();
        }

        public void MoveItemsDown(List<int> selectedIndexes)
        {
            PlayQueueBusiness.MoveItemsDown(selectedIndexes);
            Refresh();
        }

        /// <summary>Brings the queue in line with the library after tracks changed elsewhere.</summary>
        public async void AutoAdjustTracks()
        {
            await PlayQueueBusiness.AutoAdjustTracks();
            Refresh();
        }

        public async void SavePlayQueue()
        {
            await PlayQueueBusiness.SavePlayQueueAsync();
        }

        /// <summary>Shows a track's new play count and last-played time in the queue's rows.</summary>
        public void PlayCounterUpdated(int detailId, DateTime lastPlayed, int playCounter)
        {
            if (Tracks == null) return;
            foreach (var track in Tracks.Where(t => t.DetailId == detailId))
            {
                track.PlayCounter = playCounter;
                track.LastPlayed = lastPlayed;
            }
            GridView?.Rebind();
        }

        private void RemoveExecute(object param)
        {
            var selected = GridView.SelectedItems.Cast<HeliumTrack>().ToList();
            PlayQueueBusiness.DeleteTracks(selected);
            Refresh();
        }
    }
}
