/*
 * Code-behind for the plugin options page, whose three nav buttons switch between the plugins,
 * scripts and advanced panels. Populate builds a fresh view model from service-locator
 * dependencies and binds it. It then loads the picture download mode, the compare and Discogs
 * options, and the Discogs filter lines from HeliumGlobal. SaveSettings writes these back and
 * hands plugin and script state to the view model, so Populate must have run first.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.UserControls;
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;

namespace Helium.App.Features.Options.Plugins
{
    public partial class OptionsPluginsPage : Page, IOptionsPage
    {
        private OptionsPluginPageViewModel _viewModel;

        public string SearchContents { get; set; }

        public OptionsPluginsPage()
        {
            InitializeComponent();
            PluginsButton.OnSelected = new EventHandler(NavButtonSelected);
            ScriptsButton.OnSelected = new EventHandler(NavButtonSelected);
            AdvancedButton.OnSelected = new EventHandler(NavButtonSelected);
        }

        private void NavButtonSelected (object sender, EventArgs args)
        {

            // All three buttons are cleared first so exactly one ends up selected. If the sender
            // is not a NavLinkButtonUserControl, none stays selected and panel visibility is left
            // unchanged.
            PluginsButton.IsSelected = false;
            ScriptsButton.IsSelected = false;
            AdvancedButton.IsSelected = false;

            if (sender is NavLinkButtonUserControl button)
            {
                button.IsSelected = true;

                PageRoot.Visibility = (button == PluginsButton) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                ScriptsContainer.Visibility = (button == ScriptsButton) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                AdvancedContainer.Visibility = (button == AdvancedButton) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        public void Populate()
        {
            var heliumDownloadPluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
            var pluginLoader = ServiceLocator.Instance.Resolve<PluginEngines.DownloadPlugins.Interfaces.IPrioritizedPluginsLoader>();

            // Init runs before DataContext is set, so the bindings first see filled collections.
            _viewModel = new OptionsPluginPageViewModel(heliumDownloadPluginEngine, pluginLoader);
            _viewModel.Init();
            DataContext = _viewModel;

            // Stored mode 1 checks plugins only and 2 checks scripts only. 0 and any other value
            // check ModeBoth, which SaveSettings then writes back as 0.
            switch (HeliumGlobal.Instance.PictureDownloadMode)
            {
                default:
                    ModeBoth.IsChecked = true;
                    break;
                case 1:
                    ModePluginsOnly.IsChecked = true;
                    break;
                case 2:
                    ModeScriptsOnly.IsChecked = true;
                    break;
            }

            AutoCompareAfterDownloadCb.IsChecked = HeliumGlobal.Instance.AutoCompareAfterDownload;
            AutoCompareInSelectMatchCb.IsChecked = HeliumGlobal.Instance.AutoCompareInPreview;
            AlwaysUseDiscogsCb.IsChecked = HeliumGlobal.Instance.DownloadAlwaysUseDiscogs;
            ResolveDiscogsLinksCb.IsChecked = HeliumGlobal.Instance.ResolveDiscogsLinks;

            StringBuilder multilineBuilder = new StringBuilder();
            foreach(var regEx in HeliumGlobal.Instance.DiscogsFilter)
            {
                // AppendLine ends each pattern with Environment.NewLine, the same separator
                // SaveSettings splits on. Patterns a and b become a, newline, b, newline, and
                // split back into a and b.
                multilineBuilder.AppendLine(regEx);
            }
            

            FilterTextBox.Text = multilineBuilder.ToString();
        }

        public void SaveSettings()
        {
            _viewModel.SaveSettings();
            // Radio buttons are tested in order, and the scripts-only value 2 is the fallback when
            // neither of the first two is checked.
            if (ModeBoth.IsChecked == true)
                HeliumGlobal.Instance.PictureDownloadMode = 0;
            else if (ModePluginsOnly.IsChecked == true)
                HeliumGlobal.Instance.PictureDownloadMode = 1;
            else
                HeliumGlobal.Instance.PictureDownloadMode = 2;


            HeliumGlobal.Instance.AutoCompareAfterDownload = AutoCompareAfterDownloadCb.IsChecked == true;
            HeliumGlobal.Instance.AutoCompareInPreview = AutoCompareInSelectMatchCb.IsChecked == true;
            HeliumGlobal.Instance.DownloadAlwaysUseDiscogs = AlwaysUseDiscogsCb.IsChecked == true;

            // RemoveEmptyEntries drops blank lines and the trailing newline added by Populate.
            // Lines holding only spaces are still kept as patterns.
            string[] regExLines = FilterTextBox.Text.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            HeliumGlobal.Instance.DiscogsFilter =  regExLines.ToList();

            HeliumGlobal.Instance.ResolveDiscogsLinks = ResolveDiscogsLinksCb.IsChecked == true;
        }
    }
}
