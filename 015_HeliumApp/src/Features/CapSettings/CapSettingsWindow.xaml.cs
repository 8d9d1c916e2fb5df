/*
 * Lists the tag editor's text fields with one capitalization choice each, starting from the shared
 * CapitalizationFieldSettings instance. Edits change only the CapFieldItem rows. OK copies the
 * rows into the instance's Fields dictionary and writes the whole instance as indented JSON to its
 * SettingsFilename. Cancel drops the rows and leaves the instance untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Helium.Abstractions.Types;
using Helium.App.Helpers;
using Newtonsoft.Json;

namespace Helium.App.Features.CapSettings;

/// <summary>
/// Sets the capitalization each text field of the tag editor gets when the capitalizer runs
/// (CapitalizationFieldSettings, saved to its capitalization.json).
/// </summary>
public partial class CapSettingsWindow
{
    /// <summary>
    /// The tag editor's free-text fields, by their tag-editor key.
    /// </summary>
    private static readonly string[] TextFields =
    {
        "TE_ARTIST", "TE_TITLE", "TE_SUBTITLE", "TE_REMIX", "TE_ALBUM", "TE_ALBUMARTIST", "TE_ALBUMSUBTITLE",
        "TE_ALBUM_VER", "TE_CDSUBTITLE", "TE_PARTOFSERIES", "TE_GENRE", "TE_LABEL", "TE_COMPOSER", "TE_LYRICIST",
        "TE_CONDUCTOR", "TE_BANDORCH", "TE_PRODUCED", "TE_STUDIO", "TE_ORG_ARTIST", "TE_ORG_TITLE",
        "TE_ORG_LYRICIST", "TE_MOOD", "TE_SITUATION", "TE_GROUPING", "TE_MEDIA"
    };

    /// <summary>
    /// One row per entry of TextFields, in the same order; the list binds to the window's list.
    /// </summary>
    private readonly List<CapFieldItem> _items;

    public CapSettingsWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        var settings = CapitalizationFieldSettings.Instance;
        _items = TextFields.Select(key => new CapFieldItem
        {
            Key = key,
            Caption = TranslationHelper.GetString(key.ToLowerInvariant()),
            Type = settings.GetCapitalizationType(key)
        }).ToList();
        FieldsList.ItemsSource = _items;
    }

    public static void ShowCapSettings()
    {
        new CapSettingsWindow().ShowDialog();
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        var settings = CapitalizationFieldSettings.Instance;
        foreach (var item in _items)
        {
            // The indexer adds a missing key or replaces an existing one, so every listed field
            // ends up in Fields.
            settings.Fields[item.Key] = item.Type;
        }

        // The shared instance is changed before the write, so a failed write leaves the new values
        // in memory but not on disk.
        File.WriteAllText(settings.SettingsFilename, JsonConvert.SerializeObject(settings, Formatting.Indented));
        DialogResult = true;
        Close();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    public class CapFieldItem
    {
        public string Key { get; set; }

        public string Caption { get; set; }

        public CapitalizationType Type { get; set; }

        /// <summary>
        /// Every CapitalizationType value, offered as the choices for each row's picker.
        /// </summary>
        public Array Types => Enum.GetValues(typeof(CapitalizationType));
    }
}
