using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Models;
using Helium.App.Classes;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;

namespace Helium.App.ViewModels
{
    /// <summary>The edit-mode cell tools of "my computer"'s track list (they work through TrackListHelpers).</summary>
    public partial class MyComputerViewModel
    {
        public RelayCommand DeleteCommand { get; private set; }
        public RelayCommand ApplyDownCommand { get; private set; }
        public RelayCommand ApplyToColumnCommand { get; private set; }
        public RelayCommand ReplaceCommand { get; private set; }
        public AsyncCommand AutoTrackCommand { get; private set; }

        partial void InitCellTools()
        {
            DeleteCommand = new RelayCommand(_ => EditCells(() => TrackListHelpers.DeleteCell(GridView, SelectedColumn)), CanEditTrack);
            ApplyDownCommand = new RelayCommand(_ => EditCells(() => TrackListHelpers.ApplyDown(SelectedColumn, Tracks, SelectedRow, GridView.SelectedCells)), CanEditTrack);
            ApplyToColumnCommand = new RelayCommand(_ => EditCells(() => TrackListHelpers.ApplyToColumn(SelectedColumn, Tracks, SelectedRow)), CanEditTrack);
            ReplaceCommand = new RelayCommand(_ => EditCells(() => TrackListHelpers.Replace(GridView, SelectedColumn)), CanEditTrack);
            AutoTrackCommand = new AsyncCommand(() =>
            {
                EditCells(() => TrackListHelpers.AutoTrack(SelectedColumn, Tracks, SelectedRow));
                return Task.CompletedTask;
            }, () => CanEditTrack() && TrackListHelpers.CanAutoTrack(SelectedColumn));
        }

        /// <summary>Cell tools work in edit mode on a list with tracks and a current column.</summary>
        private bool CanEditTrack() => IsEditing && GridView != null && Tracks != null && Tracks.Count > 0 && !string.IsNullOrEmpty(SelectedColumn);

        /// <summary>Runs a cell tool; its changes are pending until they are written to the files.</summary>
        private void EditCells(Action tool)
        {
            tool();
            HasPendingChanges = Tracks.Any(x => x.Edited);
            RebindSoftAction?.Invoke();
        }

        /// <summary>Edits the artists of the track at list position <paramref name="row"/> (its Index) in the multiple-artist dialog.</summary>
        public void EditMultipleArtists(int row)
        {
            var track = Tracks?.FirstOrDefault(x => x.Index == row);
            if (track == null) return;
            var multipleArtists = new MultipleArtists();
            foreach (var artist in track.Artists ?? new List<HeliumArtistDetailItem>())
                multipleArtists.AddItem(artist.Function, artist.Name, "", "");
            var dialog = new Features.Editing.EditMultipleArtists { MultipleArtists = multipleArtists };
            dialog.ShowDialog();
            if (dialog.DialogResult != true) return;
            track.Artists = TrackListHelpers.FromMultipleArtists(dialog.GetResult);
            track.Edited = true;
            HasPendingChanges = true;
            RebindSoftAction?.Invoke();
        }

    }
}
