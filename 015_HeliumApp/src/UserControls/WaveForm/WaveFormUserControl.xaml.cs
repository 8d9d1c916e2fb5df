/*
 * Shows the current track either as a waveform or as a spectrogram inside WaveFormImage, lets the
 * user seek by clicking on it, shows the time under the mouse, and keeps the visualization menus
 * (type, height, two palettes) in step with the saved HeliumGlobal settings. Initialize must run
 * after construction: it binds the player and waveform callbacks that redraw on the UI thread,
 * subscribes to song changes, and syncs the menus. PerformDrawWaveForm is the common draw entry
 * and hands off to PerformDrawSpectogram in spectrogram mode. The menu handlers share the
 * _blockVisUpdates guard so that checks set by code do not re-enter them.
 */
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.ViewModels;
using Helium.FilenameToTag;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using System.Windows;
using System;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;

namespace Helium.App.UserControls.WaveForm
{
    public partial class WaveFormUserControl : UserControl
    {
        /// <summary>
        /// Taken from the service locator in the constructor; every draw, seek and hover reads its
        /// mixer position, song length and track from it.
        /// </summary>
        private readonly IBassPlayer _player;

        /// <summary>
        /// Assigned only in Initialize; used to log draw failures.
        /// </summary>
        private ILog _log;

        /// <summary>
        /// Hover state, kept between mouse events and passed to the drawing helpers so the hovered
        /// spot can be drawn; the point is in Image coordinates.
        /// </summary>
        private bool _mouseOverWaveForm;
        private Point _mouseOverWaveFormPoint;
        /// <summary>
        /// Re-entrancy guard for the menus: set before an Update*Menu call that flips several
        /// IsChecked values, which raises Checked/Unchecked events; the handlers return at once
        /// while it is set, and each Update*Menu clears it as its last step.
        /// </summary>
        private bool _blockVisUpdates = false;
        /// <summary>
        /// While true, PerformDrawSpectogram draws nothing; only the owner changes it, through
        /// SetHasPendingSizeChange.
        /// </summary>
        private bool _pendingSizeChange = false;
        /// <summary>
        /// Passed by ref to WaveFormHelper.DrawWaveForm, which may update it between draws; -1
        /// before the first draw.
        /// </summary>
        private int _oldWidth = -1;

        private MainVm ViewModel { get; set; }

        /// <summary>
        /// Called by UpdateWaveFormUi with the ShowWaveForm setting, so the owner can show or hide
        /// the area.
        /// </summary>
        private Action<bool> WaveformVisibilityAction { get; set; }

        public WaveFormUserControl()
        {
            InitializeComponent();

            _player = ServiceLocator.Instance.BassPlayer;
        }

        /// <summary>
        /// The width drawn at while the control has not been laid out yet (the main window sets it when it loads).
        /// </summary>
        public double FallbackWidth { get; set; }

        /// <summary>
        /// Spectrogram draws are skipped while this is true, so they do not run at a stale size
        /// during a resize.
        /// </summary>
        public void SetHasPendingSizeChange(bool hasPendingSizeChange)
        {
            _pendingSizeChange = hasPendingSizeChange;
        }

        /// <summary>
        /// The redraw callbacks are bound before UpdateWaveFormUi and the menu setup, because both
        /// can lead to draws and FFT work that go through them.
        /// </summary>
        public void Initialize(ILog log, MainVm viewModel, Action<bool> waveformVisibilityAction)
        {
            _log = log;
            WaveformVisibilityAction = waveformVisibilityAction;
            ViewModel = viewModel;
            // The XAML bindings read from the main view model.
            DataContext = ViewModel;

            // The waveform is computed for each new song, and drawn (on the UI thread) once rendered.
            ServiceLocator.Instance.BassWaveform.AssignCallback(() => GeneralAppHelpers.InvokeOnUiThread(() => PerformDrawWaveForm(true, _player.GetCalculatedMixerPosition)));
            // The spectrogram is cleared when its computation starts and on Stop, and drawn as the FFT
            // data arrives: the player's callback passes false with the expected length for a partial
            // draw and true once every frame is read.
            _player.ClearSpectogramCallback = () => GeneralAppHelpers.InvokeOnUiThread(ClearSpectogram);
            _player.PerformDrawSpectogramCallback = (done, length) => GeneralAppHelpers.InvokeOnUiThread(() => PerformDrawSpectogram(true, _player.GetCalculatedMixerPosition, !done, length));
            UpdateWaveFormUi();
            SetupWaveformAndVisMenu();
            // Each new song computes what the chosen display type draws: the FFT in Spectrogram mode,
            // the waveform otherwise.
            ServiceLocator.Instance.EventAggregator.Subscribe<SongChangedEvent>(async _ =>
            {
                // The display type is read when each event arrives, so whichever mode is active at
                // song change decides which of the two computations runs.
                if (HeliumGlobal.Instance.VisualizationType == VisualizationType.Spectrogram)
                    await BassFftHelper.CalculateFftForCurrentFile(_player.CurrentTrack, _player.ClearSpectogramCallback, _player.PerformDrawSpectogramCallback, _player.SongLengthDouble);
                else
                    ServiceLocator.Instance.BassWaveform.CalculateWaveForm(_player.CurrentTrack);
            });
        }

        /// <summary>
        /// Seeks by click: the click's X as a fraction of the border's width gives the position in
        /// the song. Example: width 800 and X 200 give 0.25; a 240 s song gives 60 s, and a
        /// DirectSoundBuffer of 100 ms makes the target 60.1 s.
        /// </summary>
        private void WaveFormImage_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            //Called when user clicks on the waveform.
            if (e.ChangedButton == MouseButton.Left)
            {
                var waveForm = (Image)sender;
                Point p = e.GetPosition(waveForm);
                var w = (int)WaveFormBorder.ActualWidth;
                double perc = p.X / w;
                var songLength = _player.SongLength;
                var calculatedPos = songLength * perc;

                // The DirectSound buffer length is added on top of the computed position.
                var advancedTimerDelta =
                    HeliumGlobal.Instance.DirectSoundBuffer / 1000d; //Convert from ms to seconds
                var newPos = calculatedPos + advancedTimerDelta;
                // A negative target is clamped to the start of the song.
                var newPos2 = newPos > 0d ? newPos : 0;

                _player.SetPositionAsDouble(newPos2);
            }
        }

        /// <summary>
        /// The old hover state is kept so the costly redraw only happens when the flag or point
        /// really changed. The hover time is computed like a click but without the buffer offset,
        /// then formatted as elapsed time or, with ShowRemainingTime, as "-" plus time left.
        /// </summary>
        private void WaveFormImage_OnMouseMove(object sender, MouseEventArgs e)
        {
            var oldMouseOverWaveForm = _mouseOverWaveForm;
            var oldMouseOverWaveFormPoint = _mouseOverWaveFormPoint;
            _mouseOverWaveForm = true;
            ServiceLocator.Instance.BassWaveform.MouseOverWaveform = true;
            var waveForm = (Image)sender;
            _mouseOverWaveFormPoint = e.GetPosition(waveForm);


            if (oldMouseOverWaveForm != _mouseOverWaveForm ||
                oldMouseOverWaveFormPoint.X != _mouseOverWaveFormPoint.X ||
                oldMouseOverWaveFormPoint.Y != _mouseOverWaveFormPoint.Y)
            {
                // A light redraw (updateAll false) only refreshes the hover mark.
                PerformDrawWaveForm(false, _player.GetCalculatedMixerPosition);
            }

            var w = (int)WaveFormBorder.ActualWidth;
            double perc = _mouseOverWaveFormPoint.X / w;
            var songLength = _player.SongLength;
            var calculatedPos = songLength * perc;

            if (HeliumGlobal.Instance.ShowRemainingTime)
            {
                var remainSongLength = songLength - calculatedPos;
                // The double cast drops the fraction: a song of 240 s hovered at 0.25 leaves 180
                // s, shown with a leading minus.
                ServiceLocator.Instance.BassWaveform.MouseOverWaveformPosition = "-" + TalrofenHelpers.FormatTime((long)(int)remainSongLength, false);
            }
            else
            {
                ServiceLocator.Instance.BassWaveform.MouseOverWaveformPosition = TalrofenHelpers.FormatTime((long)(int)calculatedPos, false);
            }
        }

        private void WaveFormImage_OnMouseLeave(object sender, MouseEventArgs e)
        {
            //Called when the mouse leaves the waveform.
            var oldMouseOverWaveForm = _mouseOverWaveForm;
            _mouseOverWaveForm = false;
            ServiceLocator.Instance.BassWaveform.MouseOverWaveform = false;

            // Redraws only when the mouse was over the waveform before, which removes the hover
            // mark.
            if (oldMouseOverWaveForm != _mouseOverWaveForm)
            {
                PerformDrawWaveForm(false, _player.GetCalculatedMixerPosition);
            }
        }

        /// <summary>
        /// Draws nothing while the main window is missing or closing, the waveform is hidden or the
        /// player is stopped. In spectrogram mode it forwards to PerformDrawSpectogram; otherwise
        /// updateAll is not used. Errors from the helper are logged as warnings and not rethrown,
        /// so a failed frame does not break the caller's timer or event.
        /// </summary>
        public void PerformDrawWaveForm(bool updateAll, double mixerPos)
        {
            if (GeneralAppHelpers.GetMainWindow == null || GeneralAppHelpers.GetMainWindow.IsClosing)
            {
                return;
            }

            if (!HeliumGlobal.Instance.ShowWaveForm)
            {
                return;
            }

            if (_player.IsStopped)
            {
                return;
            }

            if (HeliumGlobal.Instance.VisualizationType == VisualizationType.Spectrogram)
            {
                PerformDrawSpectogram(updateAll, mixerPos);
            }
            else
            {
                try
                {
                    // _oldWidth goes by ref so the helper can keep the last drawn width across
                    // calls.
                    WaveFormHelper.DrawWaveForm(mixerPos,
                            WaveFormBorder,
                            WaveFormImage,
                            _mouseOverWaveForm,
                            _mouseOverWaveFormPoint,
                            ref _oldWidth
                        );
                }
                catch (Exception ex)
                {
                    _log.Warning("PerformDrawWaveForm: " + ex.Message + ", st:" + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Skips while the view model changes track or a resize is pending. A full draw (partial
        /// false) needs the finished FFT from BassFftHelper; a partial draw, sent by the player
        /// while frames still arrive, goes ahead and passes calculatedLength so the helper knows
        /// the expected total. This method does not check ShowWaveForm or whether the player is
        /// stopped.
        /// </summary>
        public void PerformDrawSpectogram(bool updateAll, double mixerPosition, bool partial = false, double calculatedLength = 0D)
        {
            if(ViewModel.ChangingTrack)
                return;

            if (_pendingSizeChange)
                return;

            var fftCalculated = BassFftHelper.FftCalculated;
            if (!partial) 
            {
                if (!fftCalculated) 
                {
                    return;
                }
            }


            WaveFormHelper.PerformDrawSpectogram(updateAll,
                    partial,
                    calculatedLength,
                    WaveFormBorder,
                    _mouseOverWaveForm,
                    _mouseOverWaveFormPoint,
                    WaveFormImage,
                    mixerPosition
                );
        }

        #region Visualization helpers

        /// <summary>
        /// Clears the four height items, checks the one for the tag and stores that height. An
        /// unknown tag leaves all four unchecked and the height as it was, but settings are still
        /// saved and the image resized and redrawn. Clears the guard at the end.
        /// </summary>
        private void UpdateVisHeightMenu(string tag)
        {
            //Clear all
            VisHeight160.IsChecked = false;
            VisHeight120.IsChecked = false;
            VisHeight80.IsChecked = false;
            VisHeight60.IsChecked = false;

            if (tag == "160")
            {
                VisHeight160.IsChecked = true;
                HeliumGlobal.Instance.WaveformHeight = 160;
            }
            else if(tag == "120")
                {
                    VisHeight120.IsChecked = true;
                    HeliumGlobal.Instance.WaveformHeight = 120;
                }
            else if (tag == "80")
            {
                VisHeight80.IsChecked = true;
                HeliumGlobal.Instance.WaveformHeight = 80;
            }
            else if (tag == "60")
            {
                VisHeight60.IsChecked = true;
                HeliumGlobal.Instance.WaveformHeight = 60;
            }

            HeliumGlobal.SaveSettings();
            AdjustWaveformHeight();

            _blockVisUpdates = false;
        }

        /// <summary>
        /// Raises the guard before the menu update so the Unchecked events it causes are ignored.
        /// </summary>
        private void VisHeight_OnChecked(object sender, RoutedEventArgs e)
        {
            if (_blockVisUpdates) 
            {
                return;
            }

            var menu = (RadMenuItem)sender;
            var tag = (string)menu.Tag;
            _blockVisUpdates = true;
            UpdateVisHeightMenu(tag);
        }

        /// <summary>
        /// Unchecking the active height item puts its check back under the guard, so one item
        /// always stays checked. Unchecking any other item applies that item's height. A tag that
        /// is not a number makes int.Parse throw.
        /// </summary>
        private void VisHeight_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (_blockVisUpdates)
            {
                return;
            }

            var menu = (RadMenuItem)sender;
            var tag = (string)menu.Tag;
            if (int.Parse(tag) != HeliumGlobal.Instance.WaveformHeight)
            {
                _blockVisUpdates = true;
                UpdateVisHeightMenu(tag);
            }
            else
            {
                _blockVisUpdates = true;
                menu.IsChecked = true;
                _blockVisUpdates = false;
            }
        }

        /// <summary>
        /// The nine palette items carry tags "0" to "8", which are cast to SpectogramColorScheme.
        /// The colour table is rebuilt before the redraw so it uses the new palette; the redraw is
        /// a full one, so it shows only once the FFT is complete.
        /// </summary>
        private void UpdateVisPaletteMenu(string tag)
        {
            //Clear
            Pal1.IsChecked = false;
            Pal2.IsChecked = false;
            Pal3.IsChecked = false;
            Pal4.IsChecked = false;
            Pal5.IsChecked = false;
            Pal6.IsChecked = false;
            Pal7.IsChecked = false;
            Pal8.IsChecked = false;
            Pal9.IsChecked = false;

            switch (tag)
            {
                case "0":
                    Pal1.IsChecked = true;
                    break;
                case "1":
                    Pal2.IsChecked = true;
                    break;
                case "2":
                    Pal3.IsChecked = true;
                    break;
                case "3":
                    Pal4.IsChecked = true;
                    break;
                case "4":
                    Pal5.IsChecked = true;
                    break;
                case "5":
                    Pal6.IsChecked = true;
                    break;
                case "6":
                    Pal7.IsChecked = true;
                    break;
                case "7":
                    Pal8.IsChecked = true;
                    break;
                case "8":
                    Pal9.IsChecked = true;
                    break;
            }

            //Save...
            HeliumGlobal.Instance.SpectogramColorScheme = (SpectogramColorScheme)int.Parse(tag);
            HeliumGlobal.SaveSettings();

            //Update spectogram color scheme
            FftColorHelper.CreateColors();

            //Redraw...
            PerformDrawSpectogram(true, _player.GetCalculatedMixerPosition);

            _blockVisUpdates = false;
        }

        /// <summary>
        /// Same guard pattern as the height menu.
        /// </summary>
        private void VisPal_OnChecked(object sender, RoutedEventArgs e)
        {
            if (_blockVisUpdates) 
            {
                return;
            }

            var menu = (RadMenuItem)sender;
            var tag = (string)menu.Tag;
            _blockVisUpdates = true;
            UpdateVisPaletteMenu(tag);
        }

        /// <summary>
        /// Re-checks the active palette item or applies the one whose tag differs, as the height
        /// menu does.
        /// </summary>
        private void VisPal_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (_blockVisUpdates)
            {
                return;
            }

            var menu = (RadMenuItem)sender;
            var tag = (string)menu.Tag;
            if (int.Parse(tag) != (int)HeliumGlobal.Instance.SpectogramColorScheme)
            {
                _blockVisUpdates = true;
                UpdateVisPaletteMenu(tag);
            }
            else
            {
                _blockVisUpdates = true;
                menu.IsChecked = true;
                _blockVisUpdates = false;
            }
        }

        /// <summary>
        /// Same pattern as the spectrogram palette, but tags map to WaveFormColors, and the
        /// gradients are rebuilt before the waveform redraw.
        /// </summary>
        private void UpdateWaveVisPaletteMenu(string tag)
        {
            //Clear
            WPal1.IsChecked = false;
            WPal2.IsChecked = false;
            WPal3.IsChecked = false;
            WPal4.IsChecked = false;
            WPal5.IsChecked = false;
            WPal6.IsChecked = false;
            WPal7.IsChecked = false;
            WPal8.IsChecked = false;
            WPal9.IsChecked = false;

            switch (tag)
            {
                case "0":
                    WPal1.IsChecked = true;
                    break;
                case "1":
                    WPal2.IsChecked = true;
                    break;
                case "2":
                    WPal3.IsChecked = true;
                    break;
                case "3":
                    WPal4.IsChecked = true;
                    break;
                case "4":
                    WPal5.IsChecked = true;
                    break;
                case "5":
                    WPal6.IsChecked = true;
                    break;
                case "6":
                    WPal7.IsChecked = true;
                    break;
                case "7":
                    WPal8.IsChecked = true;
                    break;
                case "8":
                    WPal9.IsChecked = true;
                    break;
            }

            //Save...
            HeliumGlobal.Instance.WaveFormColor = (WaveFormColors)int.Parse(tag);
            HeliumGlobal.SaveSettings();

            //Redraw...
            WaveFormHelper.GenerateGradients(0, false);
            PerformDrawWaveForm(true, _player.GetCalculatedMixerPosition);

            _blockVisUpdates = false;
        }

        /// <summary>
        /// Same guard pattern as the other menus.
        /// </summary>
        private void WVisPal_OnChecked(object sender, RoutedEventArgs e)
        {
            if (_blockVisUpdates)
            {
                return;
            }

            var menu = (RadMenuItem)sender;
            var tag = (string)menu.Tag;
            _blockVisUpdates = true;
            UpdateWaveVisPaletteMenu(tag);
        }

        /// <summary>
        /// Keeps the active waveform colour checked, or applies a different tag.
        /// </summary>
        private void WVisPal_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (_blockVisUpdates)
            {
                return;
            }

            var menu = (RadMenuItem)sender;
            var tag = (string)menu.Tag;
            if (int.Parse(tag) != (int)HeliumGlobal.Instance.WaveFormColor)
            {
                _blockVisUpdates = true;
                UpdateWaveVisPaletteMenu(tag);
            }
            else
            {
                _blockVisUpdates = true;
                menu.IsChecked = true;
                _blockVisUpdates = false;
            }
        }

        /// <summary>
        /// The image is 16 pixels taller than the saved height: 80 gives 96.
        /// </summary>
        private void AdjustWaveformHeight()
        {
            WaveFormImage.Height = HeliumGlobal.Instance.WaveformHeight + 16;
            PerformDrawWaveForm(true, _player.GetCalculatedMixerPosition);
        }

        private void VisTypeWaveFormMixed_OnChecked(object sender, RoutedEventArgs e)
        {
            if (_blockVisUpdates)
            {
                return;
            }

            var menu = (RadMenuItem)sender;
            var tag = (string)menu.Tag;
            _blockVisUpdates = true;
            UpdateVisMenu(tag);
        }

        /// <summary>
        /// Maps the tag to a display type only for the comparison; an unknown tag counts as
        /// WaveFormMono. Unchecking the active type re-checks it, any other type is applied.
        /// </summary>
        private void VisTypeWaveFormMixed_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (_blockVisUpdates)
            {
                return;
            }

            var menu = (RadMenuItem)sender;
            var tag = (string)menu.Tag;
            VisualizationType t;
            switch (tag)
            {
                case "0":
                    t = VisualizationType.WaveFormMix;
                    break;
                case "1":
                    t = VisualizationType.WaveFormMono;
                    break;
                case "2":
                    t = VisualizationType.WaveFormTwoChannels;
                    break;
                case "3":
                    t = VisualizationType.Spectrogram;
                    break;
                default:
                    t = VisualizationType.WaveFormMono;
                    break;
            }

            if (t != HeliumGlobal.Instance.VisualizationType)
            {
                _blockVisUpdates = true;
                UpdateVisMenu(tag);
            }
            else
            {
                _blockVisUpdates = true;
                menu.IsChecked = true;
                _blockVisUpdates = false;
            }
        }

        /// <summary>
        /// Notes whether the old type needed waveform data or FFT data before changing it, then
        /// recomputes only when switching between those two kinds. Switching among the three
        /// waveform types reuses the data. Going to a waveform type clears the FFT data and
        /// computes the waveform; going to spectrogram starts the FFT. Since the guard is cleared
        /// after the await, menu clicks are ignored until the FFT finishes.
        /// </summary>
        private async void UpdateVisMenu(string tag)
        {
            var computeWaveForm = HeliumGlobal.Instance.VisualizationType != VisualizationType.Spectrogram;
            var computeSpectogram = !computeWaveForm;

            //Clear all
            VisTypeWaveFormMixed.IsChecked = false;
            VisTypeWaveFormMono.IsChecked = false;
            VisTypeWaveFormSeparate.IsChecked = false;
            VisTypeSpectogram.IsChecked = false;

            //Set
            switch (tag)
            {
                case "0":
                    VisTypeWaveFormMixed.IsChecked = true;
                    HeliumGlobal.Instance.VisualizationType = VisualizationType.WaveFormMix;
                    break;
                case "1":
                    VisTypeWaveFormMono.IsChecked = true;
                    HeliumGlobal.Instance.VisualizationType = VisualizationType.WaveFormMono;
                    break;
                case "2":
                    VisTypeWaveFormSeparate.IsChecked = true;
                    HeliumGlobal.Instance.VisualizationType = VisualizationType.WaveFormTwoChannels;
                    break;
                case "3":
                    VisTypeSpectogram.IsChecked = true;
                    HeliumGlobal.Instance.VisualizationType = VisualizationType.Spectrogram;
                    break;
            }

            //Set visibility on spectogram active palette
            SpectogramPaletteMenuItem.Visibility = tag == "3" ? Visibility.Visible : Visibility.Collapsed;

            //Save...
            HeliumGlobal.SaveSettings();

            //Redraw...
            var calculateWaveForm = HeliumGlobal.Instance.VisualizationType != VisualizationType.Spectrogram;
            var calculateSpectogram = !calculateWaveForm;

            if (calculateWaveForm)
            {
                if (computeWaveForm != calculateWaveForm)
                {
                    BassFftHelper.ClearFftData();
                    ServiceLocator.Instance.BassWaveform.CalculateWaveForm(_player.CurrentTrack);
                }
            }

            if (calculateSpectogram)
            {
                if (computeSpectogram != calculateSpectogram)
                {
                    await BassFftHelper.CalculateFftForCurrentFile(_player.CurrentTrack,
                        _player.ClearSpectogramCallback, _player.PerformDrawSpectogramCallback, _player.SongLengthDouble );
                }
            }

            _blockVisUpdates = false;
        }

        /// <summary>
        /// Replaces the image with a new bitmap filled with the theme's main colour. Its width is
        /// the border's, or FallbackWidth while the border has no width yet; its height is the
        /// saved waveform height.
        /// </summary>
        public void ClearSpectogram()
        {
            var w = (int)(WaveFormBorder.ActualWidth > 0 ? WaveFormBorder.ActualWidth : FallbackWidth);
            var h = HeliumGlobal.Instance.WaveformHeight;
            var wb = BitmapFactory.New(w, h);
            WaveFormImage.Source = wb;

            using (wb.GetBitmapContext())
            {
                wb.Clear(VisualStudio2013Palette.Palette.MainColor);
            }
        }

        /// <summary>
        /// Tells the owner whether the waveform is shown, sets a height of 0 to the default 80,
        /// then resizes and redraws.
        /// </summary>
        public void UpdateWaveFormUi()
        {
            WaveformVisibilityAction?.Invoke(HeliumGlobal.Instance.ShowWaveForm);

            if (HeliumGlobal.Instance.WaveformHeight == 0)
                HeliumGlobal.Instance.WaveformHeight = 80;

            AdjustWaveformHeight();

            if(HeliumGlobal.Instance.ShowWaveForm)
            {
                if(HeliumGlobal.Instance.VisualizationType == VisualizationType.Spectrogram)
                {
                    var delayMilliseconds = 500D;  //Otherwise we draw before the user control has been resized.
                    var hasUserControlBeenResized = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromMilliseconds(delayMilliseconds)
                    };
                    // The timer stops itself on its first tick, so this delayed redraw happens
                    // once.
                    hasUserControlBeenResized.Tick += (_, _) =>
                    {
                        hasUserControlBeenResized.Stop();
                        PerformDrawWaveForm(true, _player.GetCalculatedMixerPosition);
                    };
                    hasUserControlBeenResized.Start();
                }
            }
        }

        /// <summary>
        /// Syncs every menu from the saved settings; each call saves the settings again and
        /// redraws. The type menu is given the current type, so the old and new types match and no
        /// waveform or FFT computation is started.
        /// </summary>
        public void SetupWaveformAndVisMenu()
        {
            int i = (int) HeliumGlobal.Instance.VisualizationType;
            _blockVisUpdates = true;

            // The menu header is set from the translation table.
            WaveFormPaletteMenuItem.Header = TranslationHelper.GetString("WaveFormColor", StringCasing.Normal);
            UpdateVisMenu(i.ToString());
            // Each Update*Menu clears the guard as its last step, so it is raised again before the next one.
            _blockVisUpdates = true;
            UpdateVisHeightMenu(HeliumGlobal.Instance.WaveformHeight.ToString());
            
            //Set active spectogram palette
            i = (int)HeliumGlobal.Instance.SpectogramColorScheme;
            // The guard is raised again before each call, as noted above.
            _blockVisUpdates = true;
            UpdateVisPaletteMenu(i.ToString());

            //Set active waveform palette      
            i = (int)HeliumGlobal.Instance.WaveFormColor;
            _blockVisUpdates = true;
            UpdateWaveVisPaletteMenu(i.ToString());
        }
        #endregion
    }
}
