/*
 * Hosts the embedded label editor in a modal window. Populate loads a label and puts its name in
 * the header. Loaded initializes the editor and uses its DataContext. OK stores the changes, and
 * Cancel restores the editor's data before closing. Each time the download drop-down opens, a
 * fresh menu of label-info plugins and scripts is built. Any information a plugin or script
 * returns is applied to the editor's view model.
 */
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.App.UserControls;
using BrateRix.Abstractions.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Helium.App.Features.Editing;

public partial class NewEditLabelWindow : ImBaseWindow
{
    /// <summary>
    /// Resolved once in the constructor and used to list the label-info scripts and to run them.
    /// </summary>
    private ITagDownloaderEngine DownloaderEngine { get; }
    private List<IHeliumDownloadPlugin> Plugins { get; }
    public NewEditLabelWindow()
    {
        InitializeComponent();
        DownloaderEngine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();
        Owner = Application.Current.MainWindow;
        IHeliumDownloadPluginEngine heliumDownloadPluginEngine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
        // Used only to decide how many plugin menu items to add.
        Plugins = heliumDownloadPluginEngine.AllLabelInfoPlugins;
    }

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        EmbeddedEditLabeUserControl.Init();
        // The DataContext is taken from the editor after Init, so the window binds to the same
        // view model as the editor.
        DataContext = EmbeddedEditLabeUserControl.DataContext;
    }

    public async Task Populate(int labelId)
    {
        await EmbeddedEditLabeUserControl.Populate(labelId);

        // The header changes only when a label was loaded.
        if (EmbeddedEditLabeUserControl.ViewModel.Label != null)
        {
            Header = TranslationHelper.GetString("EditLabelWindow") + ": " + EmbeddedEditLabeUserControl.ViewModel.Label.LabelName;
        }
    }
    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        try
        {
            // Any exception from RestoreData is ignored so that Close still runs.
            EmbeddedEditLabeUserControl.RestoreData();
        }
        catch
        {
        }
        Close();
    }

    private async void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        BusyIndicator.IsBusy = true;
        // DialogResult is set to true before the changes are stored, while the busy indicator is
        // shown.
        DialogResult = true;
        await EmbeddedEditLabeUserControl.StoreChanges();
        Close();
    }

    private async void DownloadInfoWithPlugin_OnClick(object sender, RoutedEventArgs e)
    {
        // When no label is loaded, the name is an empty string.
        string? labelName = EmbeddedEditLabeUserControl.ViewModel.Label?.LabelName ?? string.Empty;

        PluginLabelInformation label = new() { Name = labelName };

        // Every plugin menu item calls this same handler, and it uses
        // HeliumGlobal.SelectedLabelInfoPlugins rather than the item that was clicked.
        PluginLabelInformation? response = await ServiceLocator.Instance.HeliumDownloadPluginEngine.DownloadLabelInformation(label, Models.HeliumGlobal.SelectedLabelInfoPlugins);
        if (response != null)
        {
            // set back
            EmbeddedEditLabeUserControl.ViewModel.SetInformationFromResult(response);
        }
    }

    private void DownloadInfoWithScript_OnClick(object sender, RoutedEventArgs e)
    {
        string? labelName = EmbeddedEditLabeUserControl.ViewModel.Label?.LabelName ?? string.Empty;

        // The script's file name comes from the Tag set on the menu item, which is the key in the
        // scripts dictionary.
        string fileName = (string)((Telerik.Windows.Controls.RadMenuItem)sender).Tag;

        PluginLabelInformation? response = DownloaderEngine.GetLabelInfo(new Downloading.LabelInfoPayload(labelName, false), fileName);
        if (response != null)
        {
            // set back
            EmbeddedEditLabeUserControl.ViewModel.SetInformationFromResult(response);
        }
    }

    private void DownloadButton_DropDownOpening(object sender, RoutedEventArgs e)
    {
        // The menu is rebuilt on every opening, so the plugins and scripts shown always match the
        // current state.
        Telerik.Windows.Controls.RadContextMenu menu = new()
        {
            StaysOpen = false
        };

        if (Plugins.Count != 0)
        {
            // add the plugins
            foreach (IHeliumDownloadPlugin plugin in Plugins)
            {
                // Every plugin item gets the same translated header.
                Telerik.Windows.Controls.RadMenuItem item = new Telerik.Windows.Controls.RadMenuItem { Header = TranslationHelper.GetString("DownloadWithPlugin") };
                item.Click += DownloadInfoWithPlugin_OnClick;
                menu.Items.Add(item);
            }
        }

        // Scripts are offered only when PictureDownloadMode is 0 or 2.
        if (Models.HeliumGlobal.Instance.PictureDownloadMode == 0 || Models.HeliumGlobal.Instance.PictureDownloadMode == 2)
        {
            // add the scripts
            Dictionary<string, string> scripts = DownloaderEngine.GetAllScripts(TagDownloader.ScriptType.ScriptTypeLabelInfo);
            if (scripts.Count != 0)
            {
                // The separator is added only when scripts exist, even if no plugin items come
                // before it.
                menu.Items.Add(new Telerik.Windows.Controls.RadMenuSeparatorItem());
                foreach (string? key in scripts.Keys)
                {
                    // The script's display name is the dictionary value, and its key goes into Tag
                    // for the click handler.
                    Telerik.Windows.Controls.RadMenuItem item = new Telerik.Windows.Controls.RadMenuItem { Header = scripts[key], Tag = key };
                    item.Click += DownloadInfoWithScript_OnClick;
                    menu.Items.Add(item);
                }
            }
        }

        DownloadButton.DropDownContent = menu;
    }
}
