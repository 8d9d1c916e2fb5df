using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.Core.Utils.Win.Convert;
using Helium.Splitter.Features.Options;
using Helium.Splitter.Models;
using Telerik.Windows.Controls;

namespace Helium.Splitter
{
    /// <summary>
    /// The Splitter's main window: the source file with its waveform, the parts to cut (the track list), preview
    /// playback, and the split into files of the chosen format.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly IBassPlayer _player = ServiceLocator.Instance.BassPlayer;

        // Moves the position marker about 40 times a second while the preview plays.
        private readonly DispatcherTimer _playerTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(25) };

        public SplitterViewModel Vm { get; } = new SplitterViewModel();

        public MainWindow()
        {
            InitializeComponent();

            ConversionModeComboBox.ItemsSource = Vm.ConversionItems;
            Vm.CloseMenuAction = () => TracksButton.IsOpen = false;
            Vm.PlayerTimerStateAction = playing =>
            {
                _playerTimer.IsEnabled = playing;
                if (!playing)
                {
                    WaveForm.HidePositionMarker();
                }
            };
            _playerTimer.Tick += (_, _) =>
            {
                _player.CheckIfStreamShouldBeStopped();
                WaveForm.UpdatePositionMarker(_player.PositionAsDouble);
            };
            // A newly opened file gets its waveform.
            Vm.PropertyChanged += async (_, e) =>
            {
                if (e.PropertyName == nameof(SplitterViewModel.ActiveFile))
                {
                    await WaveForm.RenderWaveform(Vm.ActiveFile, new Point(0d, 0d));
                }
            };
            DataContext = Vm;
        }

        /// <summary>
        /// A file given at start is drawn once the window has its width.
        /// </summary>
        private async void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            await WaveForm.RenderWaveform(Vm.ActiveFile, new Point(0d, 0d));
        }

        private void TracksGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected part is marked on the waveform.
            var point = TracksGrid.SelectedItem is SplitTrackItem track ? track.SelectedPoint : new Point(0d, 0d);
            WaveForm.RedrawSoft((int)WaveForm.ActualWidth, point);
        }

        /// <summary>
        /// The cell under the mouse is what the context menu's commands work on: its row and its column's header
        /// (the field name, see ColumnNames).
        /// </summary>
        private void TracksGrid_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var cell = (e.OriginalSource as DependencyObject)?.ParentOfType<DataGridCell>();
            if (cell == null)
            {
                return;
            }
            Vm.ContextFieldName = cell.Column.Header as string;
            Vm.ContextRowIndex = Vm.Tracks.IndexOf(cell.DataContext as SplitTrackItem);
        }

        private void AddTrackButton_Click(object sender, RoutedEventArgs e)
        {
            Vm.CloseMenuAction();
            Vm.AddSoleTrack();
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            new OptionsWindow().ShowDialog();
        }

        /// <summary>
        /// Each selected part is cut from the source into a temporary file by the converter, gets the tags that
        /// CreateSplitFiles cached for it, and is then copied to its name in the destination folder.
        /// </summary>
        private async void SplitButton_Click(object sender, RoutedEventArgs e)
        {
            Vm.CreateSplitFiles();
            var source = Vm.ActiveFile;
            var parameters = new ConversionParameters
            {
                ConversionMode = Vm.SelectedConversionComboItem.Mode,
                SplitMode = true,
                SplitSourceFile = source,
                SplitList = Vm.SplitList
            };

            IsEnabled = false;
            try
            {
                await Task.Run(() =>
                {
                    var converter = ServiceLocator.Instance.Resolve<ConvertFile>();
                    var index = 0;
                    foreach (var item in parameters.SplitList)
                    {
                        converter.PerformSplitFileEx(source, parameters, item, ++index);
                        if (!File.Exists(item.TempFilename))
                        {
                            continue;
                        }
                        var audioFile = AudioFileFactory.GetInstance(false);
                        audioFile.LoadFile(item.TempFilename, false);
                        audioFile.WriteTagsToFile(item.TempFilename, item.Id3V2Filename, item.Id3V1Filename, string.Empty, false);
                        File.Copy(item.TempFilename, item.Filename, true);
                        File.Delete(item.TempFilename);
                        File.Delete(item.Id3V1Filename);
                        File.Delete(item.Id3V2Filename);
                    }
                });
            }
            catch (Exception ex)
            {
                MessageBoxWindow.ShowMessage(ex.Message, string.Empty);
            }
            finally
            {
                IsEnabled = true;
            }
        }
    }
}
