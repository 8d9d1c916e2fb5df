/*
 * Supplies the options screen with its list of settings pages, each with a translated title, a
 * type, a group, a position within its group and a help link. GetOptions builds the full list
 * fresh on each call. The constructor shows all of it, and UpdateWithFilter replaces it with only
 * the requested types. Every assignment to Options also rebuilds OptionsView, the grouped and
 * sorted view that bindings read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

using Helium.App.Classes;
using static Helium.App.Classes.ActiveFeatures;
using Helium.App.Helpers;

using Telerik.Windows.Controls;

namespace Helium.App.Features.Options;

public class OptionsViewModel : ViewModelBase
{
    private ObservableCollection<OptionsItem> _options;
    private ICollectionView _optionsView;

    public ObservableCollection<OptionsItem> Options
    {
        get => this._options;
        set
        {
            this._options = value;
            this.OnPropertyChanged(nameof(this.Options));
            // Rebuilding the view here moves OptionsView onto the new collection; without it,
            // bindings would keep showing the old items. It has to come after the field is set,
            // because CollectionView reads Options.
            this.OptionsView = this.CollectionView;
        }
    }

    public ICollectionView OptionsView
    {
        get => this._optionsView;
        set
        {
            this._optionsView = value;
            this.OnPropertyChanged(nameof(this.OptionsView));
        }
    }

    /// <summary>
    /// Returns the default collection view of the current Options, grouped by Group and sorted by
    /// Group and then SortOrder. Entries therefore appear by SortOrder within each group, whatever
    /// order they had in the list.
    /// </summary>
    private ICollectionView CollectionView
    {
        get
        {
            // GetDefaultView returns the view kept for this collection instance. Both shown
            // callers assign a new collection, so the descriptions below are added to a fresh
            // view.
            var view = CollectionViewSource.GetDefaultView(this.Options);

            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(OptionsItem.Group)));

            view.SortDescriptions.Add(new SortDescription(nameof(OptionsItem.Group),
                ListSortDirection.Ascending));
            // Secondary sort within a group: in Contents, for example, Capitalizer (0) comes
            // before Countries (8).
            view.SortDescriptions.Add(new SortDescription(nameof(OptionsItem.SortOrder),
                ListSortDirection.Ascending));

            return view;
        }
    }

    public OptionsViewModel()
    {
        // Going through the property setter rather than the field builds OptionsView as well.
        this.Options = new ObservableCollection<OptionsItem>(GetOptions());
    }

    /// <summary>
    /// Shows only the pages whose types are listed, in argument order. A type named twice adds the
    /// same item twice. A type with no entry, such as CastTo when the cast feature is off, is
    /// skipped. The view's sort still decides the display order.
    /// </summary>
    public void UpdateWithFilter(List<OptionTypes> options)
    {
        // A new list is built on each call, so every title goes through TranslationHelper again.
        var allOptions = GetOptions();
        var filteredOptions = new List<OptionsItem>();
        foreach (var option in options)
        {
            // FirstOrDefault gives null when no entry has this type, and the check below relies on
            // that.
            var item = allOptions.FirstOrDefault(x => x.Type == option);
            if (item != null)
            {
                filteredOptions.Add(item);
            }
        }

        this.Options = new ObservableCollection<OptionsItem>(filteredOptions);
    }

    /// <summary>
    /// Builds the full set of pages. SortOrder only ranks items within one group, so gaps are
    /// harmless: with casting off, Online holds 0, 1, 2 and 4. Two entries share the title General
    /// but differ in type and group. TemperatureModel has an empty help link.
    /// </summary>
    private static List<OptionsItem> GetOptions()
    {
        var options = new List<OptionsItem>
                            {
                                new(TranslationHelper.GetString("General"), OptionTypes.General, OptionsGroups.General, 0, "https://help.example/support/solutions/articles/9000268585-options-general"),
                                new(TranslationHelper.GetString("Player"), OptionTypes.Player, OptionsGroups.General, 1, "https://help.example/support/solutions/articles/9000268586-options-player"),
                                new(TranslationHelper.GetString("Shortcuts"), OptionTypes.Shortcuts, OptionsGroups.General, 2, "https://help.example/support/solutions/articles/9000268587-options-shortcuts"),
                                new(TranslationHelper.GetString("Toolbar"), OptionTypes.Toolbar, OptionsGroups.General, 3, "https://help.example/support/solutions/articles/9000268588-options-toolbar"),

                                new(TranslationHelper.GetString("Visual"), OptionTypes.Visual, OptionsGroups.Visual, 0, "https://help.example/support/solutions/articles/9000268598-options-visual"),
                                new(TranslationHelper.GetString("Views"), OptionTypes.Views, OptionsGroups.Visual, 1, "https://help.example/support/solutions/articles/9000268599-options-views"),
                                new(TranslationHelper.GetString("Pictures"), OptionTypes.Pictures, OptionsGroups.Visual, 2, "https://help.example/support/solutions/articles/9000268600-options-pictures"),
                                new(TranslationHelper.GetString("MusicExplorer"), OptionTypes.MusicExplorer, OptionsGroups.Visual, 3, "https://help.example/support/solutions/articles/9000268601-options-music-explorer"),

                                new(TranslationHelper.GetString("Capitalizer"), OptionTypes.Capitalizer, OptionsGroups.Contents, 0, "https://help.example/support/solutions/articles/9000268589-options-capitalizer"),
                                new(TranslationHelper.GetString("CustomCapitalization"), OptionTypes.CustomCapitalization, OptionsGroups.Contents, 1, "https://help.example/support/solutions/articles/9000268590-options-custom-capitalization"),
                                new(TranslationHelper.GetString("WordReplacement"), OptionTypes.WordReplacer, OptionsGroups.Contents, 2, "https://help.example/support/solutions/articles/9000268591-options-word-replacement"),
                                new(TranslationHelper.GetString("MultipleArtists"), OptionTypes.MultipleArtists, OptionsGroups.Contents, 3, "https://help.example/support/solutions/articles/9000268592-options-multiple-artists"),
                                new(TranslationHelper.GetString("CustomFieldsReleaseTypes"), OptionTypes.CustomFieldsReleaseTypes, OptionsGroups.Contents, 4, "https://help.example/support/solutions/articles/9000268593-options-custom-fields-columns-release-types"),
                                new(TranslationHelper.GetString("ReleasesOrdering"), OptionTypes.ReleasesOrdering, OptionsGroups.Contents, 5, "https://help.example/support/solutions/articles/9000268594-options-releases-ordering"),
                                new(TranslationHelper.GetString("Contents"), OptionTypes.Contents, OptionsGroups.Contents, 6, "https://help.example/support/solutions/articles/9000268595-options-contents"),
                                new(TranslationHelper.GetString("Variables"), OptionTypes.Variables, OptionsGroups.Contents, 7, "https://help.example/support/solutions/articles/9000268596-options-variables"),
                                new(TranslationHelper.GetString("Countries"), OptionTypes.Countries, OptionsGroups.Contents, 8, "https://help.example/support/solutions/articles/9000268597-options-countries"),

                                new(TranslationHelper.GetString("PluginsAndDownloading"), OptionTypes.PluginsAndDownloading, OptionsGroups.Online, 0, "https://help.example/support/solutions/articles/9000268606-options-plugins-and-downloading"),
                                new(TranslationHelper.GetString("HeliumRemote"), OptionTypes.HeliumRemote, OptionsGroups.Online, 1, "https://help.example/support/solutions/articles/9000268607-options-helium-remote"),
                                new(TranslationHelper.GetString("LastFm"), OptionTypes.LastFm, OptionsGroups.Online, 2, "https://help.example/support/solutions/articles/9000268608-options-last-fm"),

                                new(TranslationHelper.GetString("General"), OptionTypes.ToolsGeneral, OptionsGroups.Tools, 0, "https://help.example/support/solutions/articles/9000268602-options-tools-general-"),
                                new(TranslationHelper.GetString("Tags"), OptionTypes.Tags, OptionsGroups.Tools, 1, "https://help.example/support/solutions/articles/9000268603-options-tags"),
                                new(TranslationHelper.GetString("FilenameToTag"), OptionTypes.FilenameToTag, OptionsGroups.Tools, 2, "https://help.example/support/solutions/articles/9000274356-options-filename-to-tag"),
                                new(TranslationHelper.GetString("Database"), OptionTypes.Database, OptionsGroups.Tools, 3, "https://help.example/support/solutions/articles/9000268604-options-database"),
                                new(TranslationHelper.GetString("ExternalApps"), OptionTypes.ExternalApplications, OptionsGroups.Tools, 4, "https://help.example/support/solutions/articles/9000268605-options-external-applications"),
                                new(TranslationHelper.GetString("TemperatureModel"), OptionTypes.TemperatureModel, OptionsGroups.Tools, 5, string.Empty),
                                new(TranslationHelper.GetString("McpServer"), OptionTypes.McpServer, OptionsGroups.Online, 4, "https://help.example/support/solutions/articles/9000295360-options-ai-assistant-mcp-preview"),
                            };
        // CastTo is added only when the feature flag is on. It takes position 3 in Online, between
        // LastFm and McpServer.
        if (FeatureTogglerValues.UpnpCastEnabled)
        {
            options.Add(new OptionsItem(TranslationHelper.GetString("CastTo"), OptionTypes.CastTo, OptionsGroups.Online, 3, "https://help.example/support/solutions/articles/9000295361"));
        }

        return options;
    }
}
