using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Telerik.Windows.Controls;
using ZalreLia.Abstractions.Types;

namespace Helium.App.UserControls;

/// <summary>
/// The quick tag editor beside the track lists: one row a tag field (the TE_ keys that
/// <see cref="Extenstions.GetPropNameByKey"/> knows), filled from the selected tracks. A text
/// row keeps the field while it is left as shown, changes it when edited and clears it with
/// "QtClear"; the rating, release type and temperature rows pick from [clear, keep, values...],
/// the index being the IntData that <see cref="Extenstions.SetTagValueByKey"/> reads.
/// The page's SaveChangesCommand applies <see cref="GetChanges"/> to the selected tracks
/// (<see cref="ApplyChanges"/>) and writes them with the other edited rows.
/// </summary>
public partial class QuickTagUserControl : UserControl
{
    /// <summary>
    /// Every key the quick tag editor can show, in the default order.
    /// </summary>
    public static readonly string[] AllKeys =
    [
        "TE_ARTIST", "TE_TITLE", "TE_ALBUM", "TE_ALBUMARTIST", "TE_GENRE", "TE_RELEASEYEAR", "TE_QT_RATING",
        "TE_QT_RELTYPE", "TE_QT_TEMPERATURE", "TE_CURRENTTRACK", "TE_TOTALTRACKS", "TE_CURRENTCD", "TE_TOTALCDS",
        "TE_COMPOSER", "TE_REMIX", "TE_SUBTITLE", "TE_COPYRIGHT", "TE_RECORDINGYEAR", "TE_BPM", "TE_BANDORCH",
        "TE_CONDUCTOR", "TE_LABEL", "TE_GROUPING", "TE_SINGLECOMMENT", "TE_LYRICIST", "TE_PRODUCED", "TE_STUDIO",
        "TE_ENCODED_BY", "TE_SOFTWARESETTINGS", "TE_CATALOGNUMBER", "TE_ISRC", "TE_ALBUMSUBTITLE",
        "TE_PARTOFSERIES", "TE_LANGUAGE", "TE_MEDIA", "TE_MOOD", "TE_SITUATION", "TE_PREFERENCE", "TE_TEMPO",
        "TE_ARTIST_SORT_ORDER", "TE_TITLE_SORT_ORDER", "TE_ALBUM_SORT_ORDER", "TE_ALBUM_ARTIST_SORT_ORDER",
        "TE_ORG_ARTIST", "TE_ORG_TITLE", "TE_ORG_LYRICIST", "TE_ORG_FILENAME", "TE_ORG_YEAR", "TE_CUSTOM1",
        "TE_CUSTOM2", "TE_CUSTOM3", "TE_CUSTOM4", "TE_CUSTOM5", "TE_CUSTOM6", "TE_CUSTOM7", "TE_CUSTOM8",
        "TE_CUSTOM9", "TE_CUSTOM10", "TE_ALBUM_VER", "TE_FILE_OWNER", "TE_INITIAL_KEY"
    ];

    private readonly Dictionary<string, FrameworkElement> _editors = new();
    private readonly Dictionary<string, CheckBox> _templateChecks = new();
    private QuickTagChangesHolder _original = new() { ChangeDictionary = new Dictionary<string, ChangeTypeItem>() };
    private List<HeliumTrack> _selectedTracks = new();
    private bool _isEditingTemplate;

    public QuickTagUserControl()
    {
        InitializeComponent();
        TitleTextBlock.Text = TranslationHelper.GetString("QuickTagEditor");
        SaveButton.Content = TranslationHelper.GetString("Save");
        TemplateDoneButton.Content = TranslationHelper.GetString("Apply");
    }

    /// <summary>
    /// The tracks the rows show and the changes apply to. Setting it refills the rows.
    /// </summary>
    public List<HeliumTrack> SelectedTracks
    {
        get => _selectedTracks;
        set
        {
            _selectedTracks = value ?? new List<HeliumTrack>();
            FillValues();
        }
    }

    /// <summary>
    /// True when a row differs from what the selected tracks showed when they were selected.
    /// </summary>
    public bool DataIsChanged => !GetChanges().Equals(_original);

    public void EnableControl(bool isEnabled)
    {
        IsEnabled = isEnabled || _isEditingTemplate;
    }

    /// <summary>
    /// Builds the rows of the keys in the template (all keys when the template is empty).
    /// </summary>
    public void Populate()
    {
        _isEditingTemplate = false;
        TemplateDoneButton.Visibility = Visibility.Collapsed;
        SaveButton.Visibility = Visibility.Visible;
        FieldsPanel.Children.Clear();
        _editors.Clear();
        _templateChecks.Clear();

        foreach (var key in TemplateKeys())
        {
            var row = new DockPanel { Margin = new Thickness(0, 1, 0, 1) };
            var label = new TextBlock
            {
                Text = TranslationHelper.GetString(key), Width = 110, VerticalAlignment = VerticalAlignment.Center
            };
            DockPanel.SetDock(label, Dock.Left);
            row.Children.Add(label);

            FrameworkElement editor = key == "TE_QT_TEMPERATURE"
                ? new QtTemperatureControl()
                : new RadComboBox { IsEditable = !IsChoiceKey(key) };
            if (editor is RadComboBox combo)
            {
                combo.ItemsSource = IsChoiceKey(key) ? ChoiceItems(key) : new List<string>();
            }

            row.Children.Add(editor);
            _editors[key] = editor;
            FieldsPanel.Children.Add(row);
        }

        FillValues();
    }

    /// <summary>
    /// Shows every key with a check box; the checked ones become the template when the
    /// user confirms (<see cref="TemplateDoneButton_OnClick"/>).
    /// </summary>
    public void EditTemplate()
    {
        _isEditingTemplate = true;
        IsEnabled = true;
        SaveButton.Visibility = Visibility.Collapsed;
        TemplateDoneButton.Visibility = Visibility.Visible;
        FieldsPanel.Children.Clear();
        _templateChecks.Clear();

        var current = TemplateKeys();
        foreach (var key in current.Concat(AllKeys.Except(current)))
        {
            var check = new CheckBox
            {
                Content = TranslationHelper.GetString(key), IsChecked = current.Contains(key),
                Margin = new Thickness(0, 1, 0, 1)
            };
            _templateChecks[key] = check;
            FieldsPanel.Children.Add(check);
        }
    }

    /// <summary>
    /// The change of each row, by key: Keep while a row shows what it was filled with,
    /// Change with the typed or picked value, Delete for "QtClear".
    /// </summary>
    public QuickTagChangesHolder GetChanges()
    {
        var holder = new QuickTagChangesHolder { ChangeDictionary = new Dictionary<string, ChangeTypeItem>() };
        foreach (var (key, editor) in _editors)
        {
            holder.ChangeDictionary[key] = ReadEditor(key, editor);
        }

        return holder;
    }

    /// <summary>
    /// Writes the changed rows into each selected track and flags it Edited (not to the files: the page's save
    /// writes the edited tracks). Nothing happens while no row was changed.
    /// </summary>
    public void ApplyChanges()
    {
        if (!DataIsChanged) return;
        var changes = GetChanges();
        foreach (var track in SelectedTracks)
        {
            foreach (var (key, item) in changes.ChangeDictionary)
            {
                track.SetTagValueByKey(key, item);
            }

            track.Edited = true;
        }

        _original = GetChanges();
    }

    private List<string> TemplateKeys()
    {
        var template = HeliumGlobal.Instance.QuickTagTemplate;
        return template == null || template.Count == 0
            ? AllKeys.ToList()
            : template.Where(x => AllKeys.Contains(x)).ToList();
    }

    private static bool IsChoiceKey(string key) =>
        key is "TE_QT_RATING" or "TE_QT_RELTYPE" or "TE_QT_TEMPERATURE";

    /// <summary>
    /// Index 0 clears, 1 keeps, 2 and up hold the values (value = index - 2).
    /// </summary>
    private static List<string> ChoiceItems(string key)
    {
        var items = new List<string> { TranslationHelper.GetString("QtClear"), TranslationHelper.GetString("QtKeep") };
        if (key == "TE_QT_RATING")
        {
            for (var i = 0; i <= 10; i++) items.Add((i / 2.0).ToString("0.#"));
        }
        else if (key == "TE_QT_RELTYPE")
        {
            foreach (var value in Enum.GetValues<ReleaseTypes>().OrderBy(x => (byte)x)) items.Add(value.ToString());
        }

        return items;
    }

    private static ChangeTypeItem ReadEditor(string key, FrameworkElement editor)
    {
        if (editor is QtTemperatureControl temperature)
        {
            return ChoiceItem(temperature.IntContent);
        }

        var combo = (RadComboBox)editor;
        if (IsChoiceKey(key))
        {
            return ChoiceItem(combo.SelectedIndex);
        }

        var shown = combo.Tag as string;
        var text = combo.Text ?? string.Empty;
        if (text == TranslationHelper.GetString("QtClear"))
        {
            return new ChangeTypeItem { ChangeType = QuickTagChangeType.Delete, Data = string.Empty };
        }

        return text == shown || text == TranslationHelper.GetString("QtKeep")
            ? new ChangeTypeItem { ChangeType = QuickTagChangeType.Keep, Data = shown }
            : new ChangeTypeItem { ChangeType = QuickTagChangeType.Change, Data = text };
    }

    private static ChangeTypeItem ChoiceItem(int index) => index switch
    {
        0 => new ChangeTypeItem { ChangeType = QuickTagChangeType.Delete, IntData = index },
        < 2 => new ChangeTypeItem { ChangeType = QuickTagChangeType.Keep, IntData = index },
        _ => new ChangeTypeItem { ChangeType = QuickTagChangeType.Change, Data = index.ToString(), IntData = index }
    };

    /// <summary>
    /// Shows, per row, the value all selected tracks share, or "QtKeep" when they differ.
    /// </summary>
    private void FillValues()
    {
        if (_isEditingTemplate) return;

        foreach (var (key, editor) in _editors)
        {
            var values = SelectedTracks.Select(x => TrackValue(x, key)).Distinct().ToList();
            var shared = values.Count == 1 ? values[0] : null;
            if (editor is QtTemperatureControl temperature)
            {
                temperature.FloatContent = shared == null ? -2 : float.Parse(shared);
                continue;
            }

            var combo = (RadComboBox)editor;
            if (IsChoiceKey(key))
            {
                combo.SelectedIndex = shared == null ? 1 : int.Parse(shared) + 2;
                continue;
            }

            var keep = TranslationHelper.GetString("QtKeep");
            var text = shared ?? keep;
            combo.ItemsSource = new List<string> { keep, TranslationHelper.GetString("QtClear") }
                .Concat(values.Where(x => !string.IsNullOrEmpty(x))).Distinct().ToList();
            combo.Tag = text;
            combo.Text = text;
        }

        _original = GetChanges();
    }

    /// <summary>
    /// The track's value of a key as text; for the choice keys the value that index - 2 gives.
    /// </summary>
    private static string TrackValue(HeliumTrack track, string key)
    {
        switch (key)
        {
            case "TE_QT_RATING":
                return Enumerable.Range(0, 11).FirstOrDefault(x => TalrofenHelpers.UpsizeRating(x) >= track.Rating)
                    .ToString();
            case "TE_QT_RELTYPE":
                return ((byte)track.ReleaseType).ToString();
            case "TE_QT_TEMPERATURE":
                return track.Temperature.ToString();
        }

        var value = typeof(HeliumTrack).GetProperty(Extenstions.GetPropNameByKey(key))?.GetValue(track);
        return value?.ToString() ?? string.Empty;
    }

    private void TemplateDoneButton_OnClick(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.QuickTagTemplate = _templateChecks.Where(x => x.Value.IsChecked == true)
            .Select(x => x.Key).ToList();
        Populate();
        ServiceLocator.Instance.EventAggregator.Publish(new QuickTagEditorTemplateChangedEvent());
    }
}
