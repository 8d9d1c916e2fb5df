/*
 * Shows the plugin engine's available plugins in a list box, lets the user configure the selected
 * plugin, and reloads the plugins on request. Populate must run before the list shows anything.
 * The selection handler keeps the configure button in step with the current selection.
 */
#region

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrateRix.Abstractions.Interfaces;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;

#endregion


namespace Helium.App.Views.Options
{
    /// <summary>
    /// Interaction logic for OptionsPluginsPage.xaml
    /// </summary>
    public partial class OptionsPluginsPage
    {
        /// <summary>
        /// Holds the list last read from the plugin engine and serves as the list box's
        /// ItemsSource.
        /// </summary>
        private List<IHeliumPlugin> _plugins;

        public OptionsPluginsPage()
        {
            InitializeComponent();
        }

        public void Populate()
        {
            var pluginEngine = ServiceLocator.Instance.PluginEngine;

            _plugins = pluginEngine.AvailablePlugins;
            this.PluginListbox.ItemsSource = this._plugins;
        }

        public void SaveSettings()
        {

        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var plugin = (IHeliumPlugin)this.PluginListbox.SelectedItem;

            // The selection handler enables this button only for a selected plugin whose
            // SupportsConfig is true.
            plugin.ConfigurePlugin();
        }

        private void ReloadButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var pluginEngine = ServiceLocator.Instance.PluginEngine;

            pluginEngine.ReloadPlugins();

            // Clearing ItemsSource first makes the list box rebind, because assigning the same
            // list instance again would not refresh its items.
            this.PluginListbox.ItemsSource = null;

            _plugins = pluginEngine.AvailablePlugins;
            this.PluginListbox.ItemsSource = this._plugins;

        }

        private void PluginListbox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.PluginListbox.SelectedItem != null)
            {
                var item = (IHeliumPlugin)this.PluginListbox.SelectedItem;
                this.ConfigureButton.IsEnabled = item.SupportsConfig;
            } else
            {
                // With no selection, such as after a reload clears the list, there is no plugin to
                // configure.
                this.ConfigureButton.IsEnabled = false;
            }
        }
    }
}
