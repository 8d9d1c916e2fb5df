/*
 * Hosts an OpenGL surface that renders shader visualizations for the playing track, with a timer
 * that switches shaders in cycle or slide mode. InitControl must succeed before the timer exists;
 * until then the other entry points return early or are guarded by IsInitiated. Each render frame
 * updates the album picture when the track changes, copies title and lyrics into overlays and
 * passes the control size and framebuffer to ShaderScene. Menu items pick single, cycle or slide
 * mode through ShaderState and then tick the timer once by hand so the change shows at once. A
 * song-change event clears the global flag that pauses rendering.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Shaders;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using HeliumNet.App.Dialogs;
using HeliumNet.App.Shaders;
using OpenTK.Mathematics;
using OpenTK.Wpf;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    public partial class ShaderUserControl : IContentUnloader, IEventListener
    {
        /// <summary>
        /// Created only by a successful InitControl, so it is null before that; SetActive,
        /// UnloadContent, Settings_Click and menu cycle mode check IsInitiated before touching it.
        /// </summary>
        private DispatcherTimer timer;

        private bool IsInitiated { get; set; }
        /// <summary>
        /// Gate checked every frame in OpenTkControl_OnRender; set by InitControl, SetActive and
        /// UnloadContent.
        /// </summary>
        private bool renderingActive { get; set; }

        /// <summary>
        /// Copied into the lyrics overlay on each rendered frame while a track is playing.
        /// </summary>
        public string Lyrics { get; set; }


        public ShaderUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once; a second call returns at once. If starting the GL control throws, the error
        /// is logged, IsInitiated stays false and nothing else is set up.
        /// </summary>
        public void InitControl()
        {
            if (IsInitiated)
            {
                return;
            }

            try
            {
                // Requests an OpenGL 3.1 context.
                var settings = new GLWpfControlSettings()
                {
                    MajorVersion = 3,
                    MinorVersion = 1
                };

                OpenTkControl.Ready += OpenTkControl_Ready;
                OpenTkControl.Start(settings);
                IsInitiated = true;
            }
            catch (Exception e)
            {
                ServiceLocator.Instance.Log.Warning(e.ToString());
                IsInitiated = false;
            }

            if (IsInitiated)
            {
                // Only after the context has started are shaders listed, the scene bound to the
                // framebuffer and the 3-second cycle timer started.
                AvailableShaders.Refresh();
                ShaderState.VisMode = HeliumGlobal.Instance.ShaderVisMode;
                ShaderScene.Init(OpenTkControl.Framebuffer);
                renderingActive = true;
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(3);
                timer.Tick += Timer_Tick;
                timer.Start();
                EventBroadcaster.Instance.RegisterListenter(this);
            }
        }


        private void OpenTkControl_Ready()
        {
        }

        /// <summary>
        /// Pauses or resumes both rendering and timer-driven shader switching together.
        /// </summary>
        public void SetActive(bool active)
        {
            if (!IsInitiated)
            {
                return;
            }

            renderingActive = active;
            if (active)
            {
                timer.Start();
            }
            else
            {
                timer.Stop();
            }
        }

    
        /// <summary>
        /// Advances the active shader for the current mode; Single mode falls through and changes
        /// nothing.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            switch (ShaderState.VisMode)
            {
                case VisModes.Cycle:
                    ShaderCycler.Cycle();
                    // With no shader installed the list is empty and nothing is loaded.
                    if (ShaderCycler.ActiveShaderIndex < AvailableShaders.Shaders.Count)
                        ShaderScene.LoadVisualization(AvailableShaders.Shaders[ShaderCycler.ActiveShaderIndex]);
                    break;
                case VisModes.Slide:
                    ShaderCyclerSlide.Cycle();
                    ShaderScene.LoadVisualization(LoadVisItem(ShaderCyclerSlide.ActiveShader));
                    // Each slide entry can carry its own duration, so the interval is reset when
                    // it differs, e.g. a 3-second interval with an entry time of 10 becomes 10
                    // seconds.
                    if (timer.Interval.TotalSeconds != ShaderCyclerSlide.ActiveShaderTime)
                    {
                        timer.Interval = TimeSpan.FromSeconds(ShaderCyclerSlide.ActiveShaderTime);
                        timer.Start();
                    }
                    break;
            }
        }

        /// <summary>
        /// Mini mode hides the load, settings and fullscreen controls and shrinks the title from 32
        /// to 14.
        /// </summary>
        public void SetMiniMode(bool miniMode)
        {
            if (miniMode)
            {
                LoadButton.Visibility = Visibility.Collapsed;
                SettingsButton.Visibility = Visibility.Collapsed;
                FullscreenButton.Visibility = Visibility.Collapsed;
                FullscreenMenuItem.Visibility = Visibility.Collapsed;
                TitleTb.FontSize = 14;
            }
            else
            {
                LoadButton.Visibility = Visibility.Visible;
                SettingsButton.Visibility = Visibility.Visible;
                FullscreenButton.Visibility = Visibility.Visible;
                FullscreenMenuItem.Visibility = Visibility.Visible;
                TitleTb.FontSize = 32;
            }
        }

        /// <summary>
        /// Stops rendering and the timer but leaves IsInitiated set, so SetActive(true) can resume
        /// later.
        /// </summary>
        public void UnloadContent()
        {
            ServiceLocator.Instance.Log.Info("Deinit shader control");
            if (!IsInitiated)
            {
                return;
            }

            renderingActive = false;
            timer.Stop();
        }

       

        /// <summary>
        /// Starts at -1 so the first track rendered differs from it and gets its album picture
        /// assigned.
        /// </summary>
        private int activeDetailId = -1;
 

        private void OpenTkControl_OnRender(TimeSpan obj)
        {
            if (!IsInitiated)
            {
                return;
            }

            // Set elsewhere while a track switches; OnEvent clears it on SongChanged.
            if (HeliumGlobal.Instance.TrackSwitchBlockRendering)
            {
                return;
            }

            if (!renderingActive)
            {
                return;
            }

            if (ServiceLocator.Instance.BassPlayer.CurrentTrack != null)
            {
                // The album picture is swapped only when the track's DetailId changes, not on
                // every frame.
                if (activeDetailId != ServiceLocator.Instance.BassPlayer.CurrentTrack.DetailId)
                {
                    var album = ServiceLocator.Instance.AlbumCache.GetById(ServiceLocator.Instance.BassPlayer.CurrentAlbumId);
                    if (album != null)
                    {
                        var picture = album.AlbumPicturePath;
                        if (File.Exists(picture))
                        {
                            ShaderScene.AssignAlbumPicture(picture);
                        }
                        else
                        {
                            // A missing picture file falls back to the default picture; if the
                            // album is not cached at all, the picture is left as it was.
                            ShaderScene.AssignAlbumPicture(GeneralAppHelpers.DefaultAlbumPicture);
                        }
                    }

                    // Recorded even when no album was found, so the lookup is not retried until
                    // the track changes.
                    activeDetailId = ServiceLocator.Instance.BassPlayer.CurrentTrack.DetailId;
                }

                TitleTb.Text = ServiceLocator.Instance.BassPlayer.CurrentTrack.Artist + " - " + ServiceLocator.Instance.BassPlayer.CurrentTrack.AggregatedTitleString;
                LyricsOverlayTb.Text = Lyrics;
            }

            // Size and framebuffer are read every frame, so the scene follows size changes of the
            // control.
            ShaderScene.WndSize = new Vector2((float)OpenTkControl.ActualWidth, (float)OpenTkControl.ActualHeight);
            ShaderScene.MasterFbo = OpenTkControl.Framebuffer;
            ShaderScene.Render();
        }

        

        private void LoadVisual_Click(object sender, RoutedEventArgs e)
        {
            LoadSingleShader();
        }

        private void Fullscreen_Click(object sender, RoutedEventArgs e)
        {
            EventBroadcaster.Instance.BroadcastEvent(EventTypes.ToggleFullscreen);
            // Flips the glyph between its two states, assuming each click toggles fullscreen.
            FsGlyph.GlyphType = FsGlyph.GlyphType != GlyphTypes.Fullscreen ? GlyphTypes.Fullscreen : GlyphTypes.FullscreenRestore;
        }

        /// <summary>
        /// Returns null for a missing file or invalid JSON; only JsonException is caught, so other
        /// read errors reach the caller.
        /// </summary>
        private VisItem InternalLoadVisItem(string filename)
        {
            if (!File.Exists(filename))
            {
                return null;
            }

            try
            {
                return JsonSerializer.Deserialize<VisItem>(File.ReadAllText(filename));
            }
            catch (JsonException ex)
            {
                ServiceLocator.Instance.Log.Warning(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Accepts the file only when its Id matches the visualization item Id; an empty name,
        /// unreadable file or other Id gives null.
        /// </summary>
        private VisItem LoadVisItem(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return null;
            }

            var visItem = InternalLoadVisItem(filename);
            if (visItem == null)
            {
                return null;
            }

            if (visItem.Id != ShaderHelper.VisItemId)
            {
                return null;
            }

            return visItem;
        }

        /// <summary>
        /// SelectShader returns the chosen file and whether the user confirmed; on success the
        /// shader file is stored as the last shader and loaded, and the file name is returned for
        /// ShaderState.SetSingle.
        /// </summary>
        private (bool, string) LoadSingleShader()
        {
            var loadFilename = SelectShaderWindow.SelectShader(false);
            var newLoadFile = loadFilename.Item1;

            if (loadFilename.Item2)
            {
                var visItem = LoadVisItem(newLoadFile);
                if (visItem == null)
                {
                    return (false, string.Empty);
                }

                HeliumGlobal.Instance.LastShader = visItem.ShaderFile;
                ShaderScene.LoadVisualization(visItem);
                return (true, newLoadFile);
            }

            return (false, string.Empty);
        }

        /// <summary>
        /// Only validates the slide file by its Id and returns its name; InitSlide loads it into
        /// the state.
        /// </summary>
        private (bool, string) LoadSlideShader()
        {
            var loadFilename = SelectShaderWindow.SelectShader(true);
            var newLoadFile = loadFilename.Item1;

            if (loadFilename.Item2)
            {
                if (!File.Exists(newLoadFile))
                {
                    return (false, string.Empty);
                }

                var visItem = JsonSerializer.Deserialize<VisSlide>(File.ReadAllText(newLoadFile));

                if (visItem == null || visItem.Id != ShaderHelper.SlideItemId)
                {
                    return (false, string.Empty);
                }

                return (true, newLoadFile);               
            }

            return (false, string.Empty);
        }

        /// <summary>
        /// Clears every checkable context-menu item so the caller can check just the chosen mode,
        /// giving radio-button behaviour.
        /// </summary>
        private void UncheckAll()
        {
            foreach (var seletedMenuItem in ContextMenu.Items)
            {
                if (seletedMenuItem is RadMenuItem r)
                {
                    r.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The interval comes from the slide's cycle time, and Timer_Tick is called directly so the
        /// first shader shows now instead of after one interval.
        /// </summary>
        private void InitSlide(string filename)
        {
            ShaderState.SetSlide(filename);

            timer.Interval = TimeSpan.FromSeconds(ShaderCyclerSlide.ActiveSlide.CycleTime);
            timer.Start();

            Timer_Tick(null, null);
            UncheckAll();

            SlideMenuItem.IsChecked = true;
        }

        /// <summary>
        /// The menu Tag holds a number string: 0 single shader, 1 cycle, 2 slide; int.Parse throws
        /// if the Tag is not numeric.
        /// </summary>
        private void RadMenuItem_Click(object sender, RadRoutedEventArgs e)
        {
            var menu = (RadMenuItem)sender;

            if (menu == null)
            {
                return;
            }

            var tagId = int.Parse((string)menu.Tag);

            switch (tagId)
            {
                case 0:
                    {
                        var (res, filename) = LoadSingleShader();
                        if (res)
                        {
                            ShaderState.SetSingle(filename);
                            UncheckAll();
                            menu.IsChecked = true;
                        }
                    }
                    break;
                case 1:
                    {
                        if (!IsInitiated)
                        {
                            break;
                        }

                        ShaderState.SetCycle();
                        // Cycle speed comes from the global setting, and the manual tick below
                        // switches at once.
                        timer.Interval = TimeSpan.FromSeconds(HeliumGlobal.Instance.ShaderCycleSpeed);
                        timer.Start();

                        Timer_Tick(null, null);
                        UncheckAll();
                        menu.IsChecked = true;
                    }
                    break;
                case 2:
                    {
                        if (!IsInitiated)
                        {
                            break;
                        }

                        var (res, filename) = LoadSlideShader(); ;
                        if (res)
                        {
                            InitSlide(filename);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// When the settings dialog is confirmed the scene size is forced again, and in cycle mode
        /// the timer picks up a possibly changed cycle speed.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            if (ShaderSettingsWindow.ShaderSettings())
            {
                ShaderScene.ForceSetSize(new Vector2((float)OpenTkControl.ActualWidth,
                    (float)OpenTkControl.ActualHeight));
                if (IsInitiated && ShaderState.VisMode == VisModes.Cycle)
                {
                    timer.Interval = TimeSpan.FromSeconds(HeliumGlobal.Instance.ShaderCycleSpeed);
                    timer.Start();

                    Timer_Tick(null, null);
                }
            }
        }

        /// <summary>
        /// Only SongChanged is handled; it lets OpenTkControl_OnRender draw again.
        /// </summary>
        public void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            if (eventType == EventTypes.SongChanged)
            {
                HeliumGlobal.Instance.TrackSwitchBlockRendering = false;
            }
        }

        /// <summary>
        /// Tags 0 to 3 map to load, fullscreen, settings and slide; other tags do nothing.
        /// </summary>
        private void MenuRadMenuItem_Click(object sender, RadRoutedEventArgs e)
        {
            var menu = (RadMenuItem)sender;

            if (menu == null)
            {
                return;
            }

            var tagId = int.Parse((string)menu.Tag);

            switch (tagId)
            {
                case 0:
                    LoadVisual_Click(null, new RoutedEventArgs());
                    break;
                case 1:
                    Fullscreen_Click(null, new RoutedEventArgs());
                    break;
                case 2:
                    Settings_Click(null, new RoutedEventArgs());
                    break;
                case 3:
                    {
                        var (res, filename) = LoadSlideShader(); ;
                        if (res)
                        {
                            InitSlide(filename);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Toggles the lyrics overlay; its text is still refreshed every frame while hidden.
        /// </summary>
        private void RadMenuItem_Click_1(object sender, RadRoutedEventArgs e)
        {
            LyricsOverlayTb.Visibility = LyricsOverlayTb.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }


    }

}
