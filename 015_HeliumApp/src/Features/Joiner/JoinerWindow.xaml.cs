using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Features.Convert;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.UserControls;
using Helium.Core.Utils.Win.Convert;

namespace Helium.App.Features.Joiner;

/// <summary>
/// Joins the selected files into one file: the tracks in their order (each from its start to its end offset, at its
/// new BPM), the result tags, the output file and its format (the converter's formats and encoder settings) and the
/// normalization switch go to AudioJoiner.JoinFilesBasic.
/// </summary>
public partial class JoinerWindow : ImBaseWindow
{
    private readonly ObservableCollection<JoinTrack> _joinTracks = new();

    private readonly ConvertToVm _vm = new();

    private readonly BassWaveformHelper _waveForm = new();

    private int _oldWaveFormWidth;

    /// <summary>
    /// Opens the joiner on the files (toolbar Join files, the album menu's Join files).
    /// </summary>
    public static void JoinFiles(IMFileList fileList)
    {
        if (fileList.FileList.Count == 0)
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("NoTracksSelected", StringCasing.Normal), "");
            return;
        }
        var window = new JoinerWindow();
        window.SetFiles(fileList);
        window.ShowDialog();
    }

    public JoinerWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        ConversionModeComboBox.ItemsSource = _vm.ConversionItems;
        ServiceLocator.Instance.EncoderSettings.LoadSettings(TalrofenHelpers.EncoderSettingsFile);
        // The last join's format and normalization are offered again; an unknown mode falls back to the first format.
        _vm.SelectedConversionComboItem = _vm.ConversionItems.FirstOrDefault(x => (int)x.Mode == HeliumGlobal.Instance.JoinerEncodingMode)
                                          ?? _vm.ConversionItems[0];
        NormalizationCheckBox.IsChecked = HeliumGlobal.Instance.JoinerUseNormalization;
        JoinTracksListView.ItemsSource = _joinTracks;
        DataContext = _vm;

        WaveFormHelper.GenerateGradients(0, false);
        _waveForm.AssignCallback(() => GeneralAppHelpers.InvokeOnUiThread(DrawWaveForm));
        // Each track publishes the event when its offsets change; a removed track publishes it here.
        ServiceLocator.Instance.EventAggregator.Subscribe<UpdateJoinerTotalLengthEvent>(OnUpdateJoinerTotalLength);
    }

    /// <summary>
    /// One JoinTrack a file, read from its tags: it runs from 0 to the file's length at its own BPM.
    /// </summary>
    public void SetFiles(IMFileList fileList)
    {
        var tagFile = AudioFileFactory.GetInstance(false);
        foreach (var item in fileList.FileList.Where(IMFileItem.Exists))
        {
            tagFile.LoadFile(item.Filename, false);
            var track = new JoinTrack
            {
                Index = _joinTracks.Count + 1,
                Filename = item.Filename,
                Artist = tagFile.Artist,
                Title = tagFile.Title,
                Album = tagFile.Album,
                Genre = tagFile.Genre,
                Year = tagFile.ReleaseDate.Year > 0 ? tagFile.ReleaseDate.Year.ToString() : string.Empty,
                TrackNumber = tagFile.CurrentTrack,
                FileDuration = tagFile.GetAudioProperties.Duration,
                Bpm = float.TryParse(tagFile.Bpm, NumberStyles.Float, CultureInfo.InvariantCulture, out var bpm) ? bpm : 0
            };
            // 0 keeps the track's own BPM, so the joiner makes no tempo stream for it.
            track.NewBpm = 0;
            // Only the time of day of an offset counts; today's date is the one an edited offset
            // ("00:01:30.250") is read with, so the offsets' difference (TrackLength) stays right.
            track.StartOffset = DateTime.Today;
            track.EndOffset = DateTime.Today.AddSeconds(track.FileDuration);
            _joinTracks.Add(track);
        }

        // The joined file takes the first track's artist, album and genre until they are changed.
        var first = _joinTracks.FirstOrDefault();
        if (first != null)
        {
            ArtistTb.Text = first.Artist;
            AlbumTb.Text = first.Album;
            GenreTb.Text = first.Genre;
        }
        UpdateTotalLength();
    }

    private void OnUpdateJoinerTotalLength(UpdateJoinerTotalLengthEvent e)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            UpdateTotalLength();
            DrawWaveForm();
        });
    }

    private void UpdateTotalLength()
    {
        var total = TimeSpan.FromTicks(_joinTracks.Sum(x => x.TrackLength.Ticks));
        TotalLengthTb.Text = $"{_joinTracks.Count} files, {total:hh\\:mm\\:ss}";
    }

    private void RenumberTracks()
    {
        for (var i = 0; i < _joinTracks.Count; i++)
        {
            _joinTracks[i].Index = i + 1;
        }
        JoinTracksListView.Items.Refresh();
    }

    private void MoveUpButton_OnClick(object sender, RoutedEventArgs e)
    {
        var idx = JoinTracksListView.SelectedIndex;
        if (idx <= 0)
        {
            return;
        }
        _joinTracks.Move(idx, idx - 1);
        RenumberTracks();
    }

    private void MoveDownButton_OnClick(object sender, RoutedEventArgs e)
    {
        var idx = JoinTracksListView.SelectedIndex;
        if (idx < 0 || idx >= _joinTracks.Count - 1)
        {
            return;
        }
        _joinTracks.Move(idx, idx + 1);
        RenumberTracks();
    }

    private void RemoveButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (JoinTracksListView.SelectedItem is not JoinTrack track)
        {
            return;
        }
        _joinTracks.Remove(track);
        RenumberTracks();
        ServiceLocator.Instance.EventAggregator.Publish(new UpdateJoinerTotalLengthEvent());
    }

    private void JoinTracksListView_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (JoinTracksListView.SelectedItem is JoinTrack track)
        {
            // The waveform is drawn when its rendering has finished (the callback).
            _waveForm.GetWaveForm(track.Filename);
        }
        else
        {
            WaveFormImage.Source = null;
        }
    }

    /// <summary>
    /// The selected track's waveform with its start-to-end part marked.
    /// </summary>
    private void DrawWaveForm()
    {
        if (JoinTracksListView.SelectedItem is not JoinTrack track || track.FileDuration <= 0)
        {
            return;
        }
        WaveFormHelper.DrawWaveFormJoiner(_waveForm.WaveBuffer, WaveFormScrollViewer, WaveFormImage, track.FileDuration,
            track.SelectedPoint, (int)ZoomSlider.Value, ref _oldWaveFormWidth);
    }

    private void ZoomSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        DrawWaveForm();
    }

    private void JoinerWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        DrawWaveForm();
    }

    private void BrowseDestFileButton_OnClick(object sender, RoutedEventArgs e)
    {
        BrowseDestFile();
    }

    private void BrowseDestFile()
    {
        var ext = ConvertHelpers.FileExt(_vm.SelectedConversionComboItem.Mode);
        // The dialog starts in the chosen file's folder, else in the first track's.
        var folder = string.IsNullOrEmpty(DestFileTb.Text) ? Path.GetDirectoryName(_joinTracks.FirstOrDefault()?.Filename ?? string.Empty)
                                                            : Path.GetDirectoryName(DestFileTb.Text);
        var file = FileDialogHelper.SaveFile(folder ?? string.Empty,
            $"{_vm.SelectedConversionComboItem.DisplayName} (*{ext})|*{ext}", ext);
        if (!string.IsNullOrEmpty(file))
        {
            DestFileTb.Text = file;
        }
    }

    private async void JoinButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (_joinTracks.Count == 0)
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("NoTracksSelected", StringCasing.Normal), "");
            return;
        }
        if (string.IsNullOrEmpty(DestFileTb.Text))
        {
            BrowseDestFile();
            if (string.IsNullOrEmpty(DestFileTb.Text))
            {
                return;
            }
        }

        var mode = _vm.SelectedConversionComboItem.Mode;
        var useNormalization = NormalizationCheckBox.IsChecked.GetValueOrDefault(false);
        HeliumGlobal.Instance.JoinerEncodingMode = (int)mode;
        HeliumGlobal.Instance.JoinerUseNormalization = useNormalization;

        // The file gets the extension of the format it is encoded in.
        var destFile = Path.ChangeExtension(DestFileTb.Text, ConvertHelpers.FileExt(mode));
        var tags = new ResultJoinTags
        {
            Artist = ArtistTb.Text,
            Title = TitleTb.Text,
            Album = AlbumTb.Text,
            Genre = GenreTb.Text,
            TrackNumber = int.TryParse(TrackNumberTb.Text, out var trackNumber) ? trackNumber : 0
        };
        var conversionParameters = new ConversionParameters
        {
            ConversionMode = mode,
            TotalSteps = _joinTracks.Count
        };
        var tracks = _joinTracks.ToList();

        MainGrid.Visibility = Visibility.Collapsed;
        ProgressGrid.Visibility = Visibility.Visible;

        // The joiner reports on every block it reads; the window shows the track it is at.
        var shownTrack = 0;
        IProgress<int> progress = new Progress<int>(current =>
        {
            TotalProgressRing.UpdateProgress(current, tracks.Count);
            TotalMessageLabel.Text = $"Joining file {current}/{tracks.Count}";
        });

        var joiner = new AudioJoiner();
        try
        {
            await Task.Run(() => joiner.JoinFilesBasic(tracks, destFile, tags, conversionParameters, useNormalization, (current, total) =>
            {
                if (current != shownTrack)
                {
                    shownTrack = current;
                    progress.Report(current);
                }
            }));
        }
        catch (Exception ex)
        {
            MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
            MainGrid.Visibility = Visibility.Visible;
            ProgressGrid.Visibility = Visibility.Collapsed;
            return;
        }

        // The joiner names the new file only when the encoder wrote one.
        if (string.IsNullOrEmpty(joiner.NewFilename))
        {
            MessageBoxWindow.ShowMessage($"{destFile} could not be written.", Header?.ToString() ?? string.Empty);
            MainGrid.Visibility = Visibility.Visible;
            ProgressGrid.Visibility = Visibility.Collapsed;
            return;
        }
        DialogResult = true;
        Close();
    }

    private void JoinerWindow_OnClosed(object sender, WindowClosedEventArgs e)
    {
        ServiceLocator.Instance.EventAggregator.Unsubscribe<UpdateJoinerTotalLengthEvent>(OnUpdateJoinerTotalLength);
    }
}
