using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Classes;
using IVisualizations = Helium.App.Interfaces.IVisualizations;
using Helium.App.UserControls;
using Helium.App.Helpers;
using Helium.App.Types;
using Helium.Models;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for VisualizationsPage.xaml
    /// </summary>
    public partial class VisualizationsPage : Page, IVisualizations, IStatusbar
    {
        private System.Windows.Forms.PictureBox _pb;
        private WindowsFormsHostOverlay _wfho;

        public VisualizationsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the embedded visualization control
        /// </summary>
        private void CreateDockedViscontrol()
        {
            // The host and picture box are built once and then reused until RebindVisualizations
            // or StopVisualization sets _wfho back to null.
            if (_wfho == null)
            {
                _pb = new System.Windows.Forms.PictureBox();

                // put the picturebox in a winformhost with a windowsformshostoverlay
                // because we need the transparent layer for BASS.NET (windowless)
                _wfho = new WindowsFormsHostOverlay(VisBorder, _pb);
                _wfho.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(30, 30, 30));
            }

            // The plugin manager needs the window handle, the host and the picture box before
            // StartVis runs. OnLoaded and RebindVisualizations only start after this method has
            // wired them.
            VisPluginManager.Instance.WinHandle = GeneralAppHelpers.GetMainWindow.WindowHandle;
            _wfho.wfh.SizeChanged += VizContainerHost_OnSizeChanged;
            
            VisPluginManager.Instance.VizContainerHost = _wfho.wfh;
            VisPluginManager.Instance.VizContainer = _pb;

            _pb.BackColor = System.Drawing.Color.FromArgb(255, 30, 30, 30);

            // Mouse input is passed on in picture box pixel coordinates, together with the pressed
            // button.
            _pb.MouseDown += (sender, args) =>
            {
                VisPluginManager.Instance.MouseDown(args.X, args.Y, args.Button);
            };

            // The menu is rebuilt on every Popup, so it lists the plugin state at the moment it
            // opens.
            _pb.ContextMenu = new System.Windows.Forms.ContextMenu();
            _pb.ContextMenu.Popup += (sender, args) => {
                Helpers.PluginMenuBuilder.CreateMenu(_pb.ContextMenu);
                };

            _pb.MouseMove += (sender, args) =>
            {
                VisPluginManager.Instance.MouseMove(args.X, args.Y, args.Button);
            };
        }

        /// <summary>
        /// Will be called by the MainWindow when the options have changed.
        /// It'll dispose the embedded winfromhost and recreate it with a
        /// new plugin.
        /// </summary>
        public void RebindVisualizations()
        {
            // The running plugin is stopped before its host is closed, so it is no longer drawing
            // into a picture box that is being torn down.
            VisPluginManager.Instance.StopVisualization();

            if (_wfho != null)
            {
                _wfho.Hide();
                _wfho.Close();
                _wfho = null;
            }

            // _wfho is null at this point, so a new picture box and host are created for the new
            // plugin.
            CreateDockedViscontrol();

            VisPluginManager.Instance.WinHandle = GeneralAppHelpers.GetMainWindow.WindowHandle;
            _wfho.wfh.SizeChanged += VizContainerHost_OnSizeChanged;

            VisPluginManager.Instance.VizContainerHost = _wfho.wfh;
            VisPluginManager.Instance.VizContainer = _pb;
            VisPluginManager.Instance.StartVis();
        }

        /// <summary>
        /// Stupid thing, the windows form hasnt been created yet at the InitializeComponent Methord
        /// That happens AFTER all the other stuff has been childloaded. Dst rotten bass won't set the
        /// picturebox if it doesnt exist. Lets do some resizing, bet on the fact that that WILL be called
        /// that is much more robust.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VisualizationsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            CreateDockedViscontrol();
            GeneralAppHelpers.ActiveViewType = ViewTypes.Visualizations;
            VisPluginManager.Instance.Visualizations = this;
            VisPluginManager.Instance.StartVis();
        }

        /// <summary>
        /// Ends up here when the user resizes the view.
        /// The picturebox host is resized, so resize bass
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VizContainerHost_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var m = VisPluginManager.Instance;
            // A resize can arrive before any plugin is chosen. There is nothing to resize then.
            if (m.VisParam == null || m.ActivePlugin == null) return;

            // Winamp plugins are resized through a fresh parameter set that points at the picture
            // box handle, not through the stored VisParam.
            if (m.VisParam.Kind == BassVis_Api.BASSVISKind.BASSVISKIND_WINAMP)
            {
                var wl = new BassVis_Api.BASSVIS_PARAM(BassVis_Api.BASSVISKind.BASSVISKIND_WINAMP);
                wl.VisGenWinHandle = _pb.Handle;
                
                BassVis_Api.BassVis.BASSVIS_Resize(wl, 0, 0, _pb.Width, _pb.Height);
            }
            else
            {
                // Other plugin kinds are resized only after they have started and hold a non-zero
                // handle.
                if (m.HasBeenStarted)
                {
                    if (m.VisParam.VisHandle != 0)
                        BassVis_Api.BassVis.BASSVIS_Resize(m.VisParam, 0, 0, _pb.Width, _pb.Height);
                }
            }
        }

        private void VisualizationsPage_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Interface method called when the Visualizations view has
        /// been cancelled by another view. We need to stop the visualization
        /// </summary>
        public void StopVisualization()
        {
            // The main window's visualization flag is cleared only if something was running. The
            // host is closed either way.
            if (VisPluginManager.Instance.VisualisationRunning)
            {
                VisPluginManager.Instance.StopVisualization();
                GeneralAppHelpers.GetMainWindow.SetVisualizationActive(false);
            }

            // The host exists only if the page has been loaded since the last stop.
            if (_wfho != null)
            {
                _wfho.Hide();
                _wfho.Close();
                _wfho = null;
            }
        }

        public string StatusbarText
        {
            get { return String.Empty; }
        }
    }
}
