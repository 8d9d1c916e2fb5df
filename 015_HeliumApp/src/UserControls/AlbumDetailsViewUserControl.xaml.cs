/*
 * Fills one album-track row template: Initialize looks up the grid, 29 column definitions, 24 text
 * blocks and a border by name from the template root, then hands the row's HeliumTrack to a nested
 * TrackBindings helper. TrackBindings copies the track's values into those elements in a single
 * pass, so a row shows the track as it was when it was bound or rebound. Changing the root's
 * DataContext clears the helper and binds it again to the new track. Cleanup must be called to
 * detach the DataContextChanged handler that Initialize attaches.
 */
using System;
using System.Runtime.Versioning;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Helium.App.Models.Types;
using CompiledBindings.WPF;

namespace Helium.App.UserControls
{
    internal class AlbumDetailsViewUserControl_DataTemplate3 : IGeneratedDataTemplate
    {
        /// <summary>
        /// Must equal the number of columnDefinitionN elements in the template, since both the
        /// lookup and the width loop cover exactly this many.
        /// </summary>
        private const int ColumnCount = 29;
        /// <summary>
        /// Must equal the number of textBlockN elements, because ShowText indexes this array by
        /// those 1-based numbers.
        /// </summary>
        private const int TextBlockCount = 24;

        private Grid TracksGrid;
        private readonly ColumnDefinition[] _columns = new ColumnDefinition[ColumnCount];
        private readonly TextBlock[] _textBlocks = new TextBlock[TextBlockCount];
        private Border border1;
        private readonly TrackBindings _bindings = new TrackBindings();

        /// <summary>
        /// Must be assigned before a HeliumTrack is bound, because Update calls Convert on it with
        /// no null check.
        /// </summary>
        public IValueConverter FileFormatBackgroundConverter { get; set; }

        public void Initialize(FrameworkElement rootElement)
        {
            TracksGrid = (Grid)rootElement.FindName("TracksGrid");
            for (int index = 0; index < ColumnCount; index++)
            {
                // Names are 1-based, so index 0 looks up "columnDefinition1" and index 28 looks up
                // "columnDefinition29".
                _columns[index] = (ColumnDefinition)rootElement.FindName($"columnDefinition{index + 1}");
            }
            for (int index = 0; index < TextBlockCount; index++)
            {
                _textBlocks[index] = (TextBlock)rootElement.FindName($"textBlock{index + 1}");
            }
            border1 = (Border)rootElement.FindName("border1");

            rootElement.DataContextChanged += RootElement_DataContextChanged;
            // The data context may already hold a track at this point; otherwise binding waits for
            // DataContextChanged.
            if (rootElement.DataContext is HeliumTrack track)
            {
                _bindings.Initialize(this, track);
            }
        }

        public void Cleanup(FrameworkElement rootElement)
        {
            rootElement.DataContextChanged -= RootElement_DataContextChanged;
            _bindings.Cleanup();
        }

        private void RootElement_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears the old track first, so a new data context that is not a HeliumTrack leaves
            // the helper unbound and no longer holding the old track.
            _bindings.Cleanup();
            if (((FrameworkElement)sender).DataContext is HeliumTrack track)
            {
                _bindings.Initialize(this, track);
            }
        }

        /// <summary>
        /// The number follows the element name, so 4 writes to _textBlocks[3], the element named
        /// "textBlock4".
        /// </summary>
        private void ShowText(int number, string text)
        {
            _textBlocks[number - 1].Text = text;
        }

        /// <summary>
        /// The tooltip repeats the text so that long values cut off by a narrow column can still be
        /// read in full.
        /// </summary>
        private void ShowTextWithToolTip(int number, string text)
        {
            TextBlock textBlock = _textBlocks[number - 1];
            textBlock.Text = text;
            textBlock.ToolTip = text;
        }

        private class TrackBindings
        {
            private AlbumDetailsViewUserControl_DataTemplate3 _target;
            private HeliumTrack _track;

            public void Initialize(AlbumDetailsViewUserControl_DataTemplate3 target, HeliumTrack track)
            {
                _target = target;
                _track = track;
                Update();
            }

            /// <summary>
            /// Drops both references so that Update cannot run against a stale track; calling it
            /// when already clear does nothing.
            /// </summary>
            public void Cleanup()
            {
                if (_target != null)
                {
                    _track = null;
                    _target = null;
                }
            }

            /// <summary>
            /// Runs only from Initialize, which has just set both fields, so neither _track nor
            /// _target is null here.
            /// </summary>
            public void Update()
            {
                HeliumTrack track = _track;
                string fileType = track.FileTypeString;

                _target.TracksGrid.Background = (Brush)track.BackgroundColor();
                for (int index = 0; index < ColumnCount; index++)
                {
                    // The track supplies a width for each slot position from 0 to 28, which lets
                    // it hide or resize columns row by row.
                    _target._columns[index].Width = track.SlotWidth(index);
                }

                _target.ShowTextWithToolTip(1, track.Artist);
                _target.ShowTextWithToolTip(2, track.AggregatedTitleString);
                _target.ShowTextWithToolTip(3, track.GenreVis);
                _target.ShowText(4, track.SongLengthString);
                _target.ShowText(5, track.AggregatedTrackString);
                _target.ShowText(6, track.FullCdString);
                _target.ShowText(7, track.Bitrate.ToString());
                _target.ShowText(8, track.Frequency.ToString());
                // Converts the file type string to a brush for the format badge, passing no
                // converter parameter and no culture.
                _target.border1.Background = (Brush)_target.FileFormatBackgroundConverter.Convert(fileType, typeof(Brush), null, null);
                _target.ShowText(9, fileType);
                _target.ShowTextWithToolTip(10, track.Path);
                _target.ShowTextWithToolTip(11, track.Filename);
                _target.ShowTextWithToolTip(12, track.Custom1);
                _target.ShowTextWithToolTip(13, track.Custom2);
                _target.ShowTextWithToolTip(14, track.Custom3);
                _target.ShowTextWithToolTip(15, track.Custom4);
                _target.ShowTextWithToolTip(16, track.Custom5);
                _target.ShowTextWithToolTip(17, track.Custom6);
                _target.ShowTextWithToolTip(18, track.Custom7);
                _target.ShowTextWithToolTip(19, track.Custom8);
                _target.ShowTextWithToolTip(20, track.Custom9);
                _target.ShowTextWithToolTip(21, track.Custom10);
                _target.ShowTextWithToolTip(22, track.Mood);
                _target.ShowTextWithToolTip(23, track.Preference);
                _target.ShowTextWithToolTip(24, track.Situation);
            }
        }
    }
}
