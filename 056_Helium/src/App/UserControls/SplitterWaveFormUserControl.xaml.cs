/*
 * Draws a frequency-coloured waveform of one audio file into a WriteableBitmap, with a selection
 * band, a playback-position marker, horizontal zoom and click-to-seek. RenderWaveform measures the
 * available width and calls InternalRenderWaveform. That method reads the file's duration, shows
 * an empty bitmap at once and fills it range by range as WaveformRenderer.PrecomputeAsync reports
 * progress. Once precomputing finishes, _wfData and _hasAllData let RedrawWithZoom and RedrawSoft
 * rebuild the bitmap from memory without reading the file again. Both render methods share _cts,
 * so a newer render cancels an older one. A click converts its X position to seconds and sends
 * that to the player.
 */
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.ViewModels;
using ZalreLia;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Helium.App.UserControls;

public partial class SplitterWaveFormUserControl : UserControl 
{
    #region Variables 

    private MainVm ViewModel { get; set; }
    private Color TickBgColor { get; set; }

    public static readonly DependencyProperty PlayPositionProperty = DependencyProperty.Register(
    "PlayPosition", typeof(double), typeof(SplitterWaveFormUserControl), new PropertyMetadata(0.0));

    public double PlayPosition
    {
        get => (double)GetValue(PlayPositionProperty);
        set => SetValue(PlayPositionProperty, value);
    }

    /// <summary>
    /// Null until a full precompute returns. Together with _hasAllData it gates RedrawWithZoom,
    /// RedrawSoft and the zoom slider, and the click snap is skipped while it is null.
    /// </summary>
    private WaveformData _wfData = null;
    /// <summary>
    /// Replaced on each render. Cancelling it stops the PrecomputeAsync run holding its token, and
    /// the range callback checks that token before drawing.
    /// </summary>
    private CancellationTokenSource? _cts;
    private readonly IBassPlayer _player;
    private const NewWaveFormColors WAVEFORM_COLOR = NewWaveFormColors.FrequencyColored;

    /// <summary>
    /// Pixel width RenderWaveform uses only when both the viewport and the container report 0; if
    /// it is also 0, no render happens.
    /// </summary>
    public double FallbackWidth;

    // Properties for standalone re-rendering
    private string? ActiveFilename { get; set; }
    private double ActiveSongLength { get; set; }
    private Point ActiveSelectedPoint { get; set; }
    
    /// <summary>
    /// If true, clicking on the waveform sets the position of the active player (master) directly via SetPositionSole,
    /// instead of just updating bass_buffer_postion for the background player (slave/sync).
    /// </summary>
    public bool UseSolePlayer { get; set; } = false;

    private bool _hasAllData = false;
    /// <summary>
    /// Unzoomed pixel width; zoomed widths are this times _currentZoom, e.g. 800 px at zoom 2.5
    /// gives a 2000 px bitmap.
    /// </summary>
    private int _baseWidth = 0;
    private double _currentPositionSeconds;
    private double _currentZoom = 1.0;
    /// <summary>
    /// Added to the container and image height but not to the markers or the bitmap, so with the
    /// default 160 the image area is 178 px tall while the markers span 160.
    /// </summary>
    private const int BOTTOM_MARGIN = 18;
    private int _waveformHeight = 160;

    #endregion

    #region Init

    public SplitterWaveFormUserControl()
    {
        InitializeComponent();
        NewWaveformHelpers.Init();
        _player = ServiceLocator.Instance.BassPlayer!;
        // The active theme's tick colour; without a theme, the default of the other waveform renderers.
        TickBgColor = HeliumGlobal.Instance.ActiveTheme?.TickBgColor
                      ?? (HeliumGlobal.Instance.UseLightTheme ? Color.FromRgb(225, 225, 225) : Colors.Black);
    }

    /// <summary>
    /// Until a render has finished, slider moves are ignored and _currentZoom keeps its old value.
    /// </summary>
    private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (!_hasAllData || _wfData == null) return;

        _currentZoom = e.NewValue;
        RedrawWithZoom();
    }

    /// <summary>
    /// Rebuilds the whole bitmap at _baseWidth × _currentZoom from the cached _wfData, then redraws
    /// both markers at that width. The scroll position is kept as a fraction: an offset of 300 out
    /// of 600 scrollable gives 0.5, which becomes 700 once the wider image leaves 1400 scrollable.
    /// </summary>
    private void RedrawWithZoom()
    {
        if (!_hasAllData || _wfData == null) return;

        if (_baseWidth <= 0) return;

        int newWidth = (int)(_baseWidth * _currentZoom);
        int height = _waveformHeight + BOTTOM_MARGIN;

        // Store current scroll ratio to maintain center/position
        double scrollRatio = 0;
        if (WaveformScrollViewer.ScrollableWidth > 0)
        {
            scrollRatio = WaveformScrollViewer.HorizontalOffset / WaveformScrollViewer.ScrollableWidth;
        }

        // Create new bitmap with transparent background
        var bitmap = NewWaveformHelpers.CreateInitialBitmap(newWidth, _waveformHeight, ActiveSongLength, TickBgColor);

        // Update visual element sizes
        WaveFormContainerX.Height = height;
        WaveformImageX.Height = height;
        SelectionMarker.Height = _waveformHeight;
        PositionMarker.Height = _waveformHeight;

        WaveFormContainerX.Width = newWidth;
        WaveformImageX.Width = newWidth;
        WaveformImageX.Source = bitmap;

        WaveformRenderer.DrawSegmentColumns(
            target: bitmap, 
            data: _wfData, 
            startX: 0, count: newWidth, 
            positionRatio: 0, 
            songLengthSeconds: ActiveSongLength, 
            colorMode: WAVEFORM_COLOR
        );

        // Redraw markers based on new width
        UpdateSelectionMarkerInternal(newWidth);
        UpdatePositionMarkerInternal(newWidth);

        // Update scroll to maintain position
        Dispatcher.BeginInvoke(new Action(() =>
        {
            // Scroll to zero if zoom is at minimum to prevent drift
            if (_currentZoom <= 1.0)
            {
                // At zoom 1 or below, the fixed width set above is replaced again by auto width
                // and stretch, so the image fits the viewport.
                WaveFormContainerX.Width = Double.NaN;
                WaveformImageX.Width = Double.NaN;
                WaveformImageX.HorizontalAlignment = HorizontalAlignment.Stretch;
                return;
            }

            // This runs at Loaded priority, after pending layout, so ScrollableWidth already
            // reflects the zoomed image when the stored ratio is applied.
            WaveformImageX.HorizontalAlignment = HorizontalAlignment.Left;
            if (WaveformScrollViewer.ScrollableWidth > 0)
            {
                double newOffset = scrollRatio * WaveformScrollViewer.ScrollableWidth;
                WaveformScrollViewer.ScrollToHorizontalOffset(newOffset);
            }
        }), System.Windows.Threading.DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Converts the click X on the container into a 0–1 ratio clamped to the container's width,
    /// then into seconds of the song. Snapping example: with 801 data points, a ratio of 0.4999
    /// gives index round(399.92) = 400 and a ratio of 400/800 = 0.5.
    /// </summary>
    private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var element = WaveFormContainerX; // Using the image or grid for relative coordinates
        Point position = e.GetPosition(element);
        double width = element.ActualWidth;
        if (width <= 0) return;

        double ratio = Math.Max(0, Math.Min(position.X, width)) / width;

        // Snap the visual coordinate back to the exact UI pixel mathematically drawn!
        // Pixel layout wraps strictly around `_wfData.DataPoints - 1`
        if (_wfData?.DataPoints > 1)
        {
            int clickedVisualIndex = (int)Math.Round(ratio * (_wfData.DataPoints - 1));
            ratio = (double)clickedVisualIndex / (_wfData.DataPoints - 1);
        }

        double seconds = ratio * ActiveSongLength;

        // Adjust for startlag
        var globalSettings = HeliumGlobal.Instance;
        double startLag = globalSettings.DirectSoundBuffer / 1000.0;
        double adjustedSeconds = seconds + startLag;
        double newPosition = adjustedSeconds > 0 ? adjustedSeconds : 0;

        // Use the original seconds without the start lag shift
        newPosition = seconds;

        if (UseSolePlayer)
        {
            _player.SetPositionSole(newPosition);
        }
        else
        {
            _player.SetPositionAsDouble(newPosition);
        }
    }

    #endregion

    #region Functions 

    /// <summary>
    /// Entry point for a new file. It cancels any render in progress, records the file and
    /// selection, and stores the measured width as _baseWidth before the long work starts. It
    /// returns without drawing while ViewModel reports ChangingTrack, when the file does not exist,
    /// or when no width can be found. The cancel reaches a running render because _cts then holds
    /// the token that render passed to PrecomputeAsync.
    /// </summary>
    public async Task RenderWaveform(string filename, Point selectedPoint)
    {
        if (ViewModel is not null && ViewModel.ChangingTrack) return;

        _cts?.Cancel();
        _cts = new CancellationTokenSource();

        if (!File.Exists(filename)) return;

        // A cancellation caused by a newer render ends this call quietly; other exceptions
        // propagate to the caller.
        try
        {
            ActiveFilename = filename;
            ActiveSelectedPoint = selectedPoint;
            _hasAllData = false;

            int width = 0;

            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                WaveformScrollViewer.Visibility = Visibility.Visible;
                ZoomControls.Visibility = Visibility.Visible;
                width = (int)WaveformScrollViewer.ViewportWidth;
                if (width == 0)
                    width = (int)WaveFormContainerX.ActualWidth;
            });
            int height = _waveformHeight + BOTTOM_MARGIN;

            if (width == 0)
                width = (int)FallbackWidth;

            if (width == 0)
                return;

            _baseWidth = width;

            await InternalRenderWaveform(width, height);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// ActiveSongLength is set from the file's duration before anything is drawn. The bitmap is
    /// created at the zoomed width, while PrecomputeAsync works at the unzoomed width, so each
    /// reported range is scaled when drawn. Example: width 800 and zoom 2 give a scale of 2, so the
    /// range startX 100, count 50 fills columns 200 to 300.
    /// </summary>
    private async Task InternalRenderWaveform(int width, int height)
    {
        var songFile = AudioFileFactory.GetInstance(true);
        
        songFile.LoadFile(ActiveFilename!, false);
        int startLagMs = 0;
        long bufferEnd = songFile.GetAudioProperties.Duration;
        ActiveSongLength = bufferEnd;

        var sw = Stopwatch.StartNew();

        WriteableBitmap? newBitmap = null;
        Dispatcher.Invoke(() => 
        {
            int newWidth = (int)(width * _currentZoom);
            newBitmap = NewWaveformHelpers.CreateInitialBitmap(newWidth, _waveformHeight, bufferEnd, TickBgColor);
            WaveFormContainerX.Height = height;
            WaveformImageX.Height = height;
            SelectionMarker.Height = _waveformHeight;
            PositionMarker.Height = _waveformHeight;
            if (_currentZoom > 1.0)
            {
                WaveFormContainerX.Width = newWidth;
                WaveformImageX.Width = newWidth;
                WaveformImageX.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                WaveFormContainerX.Width = Double.NaN;
                WaveformImageX.Width = Double.NaN;
                WaveformImageX.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            WaveformImageX.Source = newBitmap;
        });

        // A second cancel and a fresh source make the token handed to PrecomputeAsync belong to
        // this run alone; runToken keeps it for the UI callbacks even after _cts is replaced.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        var runToken = _cts.Token;
        WaveformData? currentRunData = null;

        _wfData = await WaveformRenderer.PrecomputeAsync(
            filePath: ActiveFilename!,
            pixelWidth: width,
            pixelHeight: _waveformHeight,
            fftSize: 2048,
            startSecs: startLagMs,
            lengthSecs: bufferEnd,
            onReadySegment: (data, endIdx) =>
            {
                // Only remember the data instance that belongs to this run
                if (currentRunData == null) currentRunData = data;
            },
            onReadyRange: (data, startX, count) =>
            {
                // Drawing moves to the UI thread at Render priority. It is dropped when the run
                // was cancelled, when the data object belongs to another run, or when the image
                // now shows a different bitmap, e.g. after RedrawWithZoom or RedrawSoft replaced
                // it.
                Dispatcher.Invoke(() =>
                {
                    if (runToken.IsCancellationRequested) return;
                    if (data != currentRunData && currentRunData != null) return;
                    // Safety check if the target changed under the async queue
                    if(newBitmap != WaveformImageX.Source)
                    {
                        return;
                    }
    
                    double scale = (double)newBitmap.PixelWidth / width;
                    int zoomedStart = (int)(startX * scale);
                    int zoomedEnd = Math.Min(newBitmap.PixelWidth, (int)Math.Ceiling((startX + count) * scale));
                    WaveformRenderer.DrawSegmentColumns(
                        newBitmap,
                        data,
                        zoomedStart, zoomedEnd - zoomedStart,
                        0, data.TotalDurationSeconds,
                        NewWaveFormColors.FrequencyColored
                    );
                }, System.Windows.Threading.DispatcherPriority.Render);
            },
            ct: _cts.Token
        );

        // Set only after PrecomputeAsync returns. Only the selection marker is drawn here; the
        // position marker waits for the next UpdatePositionMarker call.
        _hasAllData = true;

        // Now draw the markers since _wfData is already populated based on our async signal
        int finalWidth = (int)(width * _currentZoom);
        Dispatcher.Invoke(() => 
        {
            UpdateSelectionMarkerInternal(finalWidth);
        });
    }

    /// <summary>
    /// Rebuilds the bitmap at a new unzoomed width from the cached data without reading the file.
    /// The selection is stored even when the data is not ready and the method returns early, and
    /// the position marker is not redrawn.
    /// </summary>
    public void RedrawSoft(int width, Point selectedPoint)
    {
        ActiveSelectedPoint = selectedPoint;

        if (!_hasAllData || _wfData == null) return;
        
        _baseWidth = width;
        int newWidth = (int)(width * _currentZoom);
        int height = _waveformHeight + BOTTOM_MARGIN;

        
        var bitmap = NewWaveformHelpers.CreateInitialBitmap(newWidth, _waveformHeight, ActiveSongLength, TickBgColor);

        // Update sizes
        WaveFormContainerX.Height = height;
        WaveformImageX.Height = height;
        SelectionMarker.Height = _waveformHeight;
        PositionMarker.Height = _waveformHeight;

        if (_currentZoom > 1.0)
        {
            WaveFormContainerX.Width = newWidth;
            WaveformImageX.Width = newWidth;
            WaveformImageX.HorizontalAlignment = HorizontalAlignment.Left;
        }
        else
        {
            WaveFormContainerX.Width = Double.NaN;
            WaveformImageX.Width = Double.NaN;
            WaveformImageX.HorizontalAlignment = HorizontalAlignment.Stretch;
        }
        WaveformImageX.Source = bitmap;

        WaveformRenderer.DrawSegmentColumns(
            bitmap,
            _wfData,
            0, newWidth,
            0, ActiveSongLength,
            NewWaveFormColors.FrequencyColored
            );

        UpdateSelectionMarkerInternal(newWidth);
    }

    /// <summary>
    /// ActiveSelectedPoint's X and Y are the selection's start and end, in the same unit as
    /// ActiveSongLength, and the band is hidden when both are at or below 0. Example: length 200, X
    /// 50, Y 100 and width 800 give a margin of 200 and a width of 200. An end before the start
    /// still shows a 1 px band at the start.
    /// </summary>
    private void UpdateSelectionMarkerInternal(int containerWidth)
    {
        if (ActiveSongLength <= 0 || containerWidth <= 0)
        {
            SelectionMarker.Visibility = Visibility.Collapsed;
            return;
        }

        double startX = ActiveSelectedPoint.X;
        double endX = ActiveSelectedPoint.Y;

        if (startX <= 0 && endX <= 0)
        {
            SelectionMarker.Visibility = Visibility.Collapsed;
            return;
        }

        double startSec = Math.Clamp(startX / ActiveSongLength, 0, 1);
        double endSec = Math.Clamp(endX / ActiveSongLength, 0, 1);

        double startPos = startSec * containerWidth;
        double endPos = endSec * containerWidth;
        double width = Math.Max(1, endPos - startPos);

        SelectionMarker.Width = width;
        SelectionMarker.Margin = new Thickness(startPos, 0, 0, 0);
        SelectionMarker.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// The seconds are kept so that RedrawWithZoom can place the marker again after a zoom change.
    /// </summary>
    public void UpdatePositionMarker(double currentPositionSeconds)
    {
        _currentPositionSeconds = currentPositionSeconds;
        int width = (int)(_baseWidth * _currentZoom);
        UpdatePositionMarkerInternal(width);
    }

    private void UpdatePositionMarkerInternal(int containerWidth)
    {
        if (ActiveSongLength <= 0 || containerWidth <= 0)
        {
            PositionMarker.Visibility = Visibility.Collapsed;
            return;
        }

        double sec = Math.Clamp(_currentPositionSeconds / ActiveSongLength, 0, 1);
        double pos = sec * containerWidth;

        PositionMarker.Margin = new Thickness(pos - 0.5, 0, 0, 0); // minus thickness / 2
        PositionMarker.Visibility = Visibility.Visible;

        // When zoomed, the view centres on the marker: position 1000 in an 800 px viewport gives
        // an offset of 600, clamped between 0 and ScrollableWidth.
        if (_currentZoom > 1.0)
        {
            // Auto center marker
            double viewportWidth = WaveformScrollViewer.ViewportWidth;
            double targetOffset = pos - (viewportWidth / 2.0);
            // Clamp within scrollable bounds
            targetOffset = System.Math.Clamp(targetOffset, 0, WaveformScrollViewer.ScrollableWidth);
            WaveformScrollViewer.ScrollToHorizontalOffset(targetOffset);
        }
    }

    public void HidePositionMarker()
    {
        PositionMarker.Visibility = Visibility.Collapsed;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Hides the scroll viewer and zoom bar; RenderWaveform makes them visible again.
    /// </summary>
    public void HideWaveform()
    {
        WaveformScrollViewer.Visibility = Visibility.Collapsed;
        ZoomControls.Visibility = Visibility.Collapsed;
    }

    public void SetZoomBarTransparent()
    {
        ZoomControls.Background = Brushes.Transparent;
        RootControl.Background = Brushes.Transparent;
    }

    /// <summary>
    /// Only stores the height; the bitmap and markers take it on the next render or redraw.
    /// </summary>
    public void SetWaveformHeight(int height)
    {
        _waveformHeight = height;
    }

    #endregion
}
