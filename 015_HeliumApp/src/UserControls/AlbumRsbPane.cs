/*
 * Builds an album-level tag editing pane from a template file and keeps its controls and the track
 * list's tag items in step. Populate loads or creates the template, stores the track list, and has
 * BuildTabAlbumPane fill RootControl with controls wired to this pane's handlers. The handlers
 * write edited values into every TagItem of the track list's view model. PopulateFromViewModel
 * copies the first tag item back into the controls with BlockPropagation set, so those writes are
 * not echoed back. A field is found by matching a control's Tag against a key such as "TE_ALBUM",
 * and GetPropName maps that key to a TagItem property name. Most members use _trackListControl or
 * cast RootControl.Content to Grid, so Populate has to run first.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.App.Classes;
using Helium.App.ContentDatasources;
using Helium.App.Features.Editing;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

/// <summary>
///     Interaction logic for AlbumRsbPane.xaml
/// </summary>
public partial class AlbumRsbPane : UserControl
{
    #region Private Members

    /// <summary>
    /// Set by Populate. The handlers, and SetTextValue with propagate, enumerate its
    /// ViewModel.Tags, so they fail until Populate has run.
    /// </summary>
    private TrackListControl _trackListControl;

    #endregion

    #region Constructors / Destructors

    public AlbumRsbPane()
    {
        InitializeComponent();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// True only while PopulateFromViewModel writes into the controls. Every handler returns at
    /// once while it is set, so loading one item's values does not copy them to all tags or run
    /// capitalization and sort-order logic.
    /// </summary>
    private bool BlockPropagation { get; set; }

    #endregion

    #region Public Methods

    /// <summary>
    /// Fallback template with one single-column tab whose fields all span the row. Tags in
    /// UnusedFields belong to the template but are not placed on the tab. GetTagEditorTemplate uses
    /// this when the template file is missing or cannot be read.
    /// </summary>
    public static TagEditorTemplateHolder CreateDefaultTemplate()
    {
        var tetHolder = new TagEditorTemplateHolder
        {
            Tabs =
            [
                new TagEdtitorTab
                {
                    Header = "AlbumPane",
                    Columns = 1,
                    Fields =
                    [
                        new TagEditorFields
                        {
                            Tag = "TE_ALBUM",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_ALBUMSUBTITLE",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_ALBUMARTIST",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_GENRE",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_LABEL",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_RELEASETYPE",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_CATALOGNUMBER",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_RELEASEYEAR",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_ALBUM_SORT_ORDER",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_ALBUM_ARTIST_SORT_ORDER",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_ALBUM_VER",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_COPYRIGHT",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_CUSTOM1",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_CUSTOM2",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_CUSTOM3",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_CUSTOM4",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_CUSTOM5",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_CURRENTCD",
                            Span = true
                        },
                        new TagEditorFields
                        {
                            Tag = "TE_TOTALCDS",
                            Span = true
                        }
                    ]
                }
            ],
            UnusedFields =
            [
                new TagEditorFields
                {
                    Tag = "TE_ISRC",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_COMPOSER",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_GROUPING",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_RECORDINGYEAR",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_CUSTOM6",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_CUSTOM7",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_CUSTOM8",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_CUSTOM9",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_CUSTOM10",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_SOFTWARESETTINGS",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_LANGUAGE",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_MEDIA",
                    Span = true
                },
                new TagEditorFields
                {
                    Tag = "TE_CONDUCTOR",
                    Span = true
                }
            ]
        };

        return tetHolder;
    }

    /// <summary>
    /// Returns a usable template in every case. An existing file is loaded and written back only
    /// when VerifyFieldsAp returns true. A missing file gets the default template, which is saved
    /// so the next call finds it.
    /// </summary>
    private TagEditorTemplate GetTagEditorTemplate(string filename)
    {
        var result = new TagEditorTemplate();

        try
        {
            if (File.Exists(filename))
            {
                result.LoadTemplate(filename);

                if (result.VerifyFieldsAp())
                {
                    result.SaveTemplate(filename);
                }
            }
            else
            {
                result.Template = CreateDefaultTemplate();
                result.SaveTemplate(filename);
            }
        }
        catch
        {
            // Any exception from loading, verifying or saving ends up here. The default is used in
            // memory only and is not written, so an unreadable file stays on disk as it was.
            result.Template = CreateDefaultTemplate();
        }

        return result;
    }

    /// <summary>
    /// isCdRipper selects which template file is read. The track list is stored before the
    /// RootControl check, so the handlers have a list even if no controls are built. Tabs flagged
    /// IsUnused are skipped, and each remaining tab is built with the same set of handlers.
    /// </summary>
    public void Populate(TrackListControl trackListControl, bool isCdRipper)
    {
        var fileName = isCdRipper ? TalrofenHelpers.TeAlbumPaneFileRipper : TalrofenHelpers.TeAlbumPaneFile;

        var tetHolder = GetTagEditorTemplate(fileName);

        _trackListControl = trackListControl;

        if (RootControl == null)
        {
            return;
        }

        // Controls from an earlier call are dropped before the tabs are built again.
        RootControl.Content = null;

        for (int i = 0; i < tetHolder.Template.Tabs.Count; i++)
        {
            if (!tetHolder.Template.Tabs[i].IsUnused)
            {
                tetHolder.BuildTabAlbumPane(i,
                    RootControl,
                    ActionEventHandler,
                    OnLostFocus,
                    OnTextChanged,
                    OnKeyUp,
                    OnSelectionChanged);
            }
        }
    }

    /// <summary>
    /// Copies plugin album data into the pane's controls in one of three modes. For example, with
    /// Publisher "" and ReleaseYear 0, Merge leaves label and year untouched, while Overwrite sets
    /// the label to "" and the year to 0. SetTextValue is called here without propagate, so this
    /// method does not itself write into the track tags. A key with no matching control, such as
    /// TE_PARTOFSERIES in the default template, is skipped silently.
    /// </summary>
    public void PopulateFromAlbumInformation(PluginAlbumInformation albumInfo, PluginMergeMode pluginMergeMode)
    {
        switch (pluginMergeMode)
        {
            case PluginMergeMode.Merge:
            {
                // In Merge, an empty string or a non-positive number counts as "no value" and
                // keeps the current field content.
                if (!string.IsNullOrEmpty(albumInfo.Publisher))
                {
                    SetTextValue("TE_LABEL", albumInfo.Publisher);
                }

                if (!string.IsNullOrEmpty(albumInfo.CatalogNumber))
                {
                    SetTextValue("TE_CATALOGNUMBER", albumInfo.CatalogNumber);
                }

                if (albumInfo.ReleaseYear > 0)
                {
                    SetIntValue("TE_RELEASEYEAR", albumInfo.ReleaseYear);
                }

                if (albumInfo.CurrentCD > 0)
                {
                    SetIntValue("TE_CURRENTCD", albumInfo.CurrentCD);
                }

                if (albumInfo.TotalCDs > 0)
                {
                    SetIntValue("TE_TOTALCDS", albumInfo.TotalCDs);
                }

                if (!string.IsNullOrEmpty(albumInfo.AlbumArtist))
                {
                    SetTextValue("TE_ALBUMARTIST", albumInfo.AlbumArtist);
                }

                if (!string.IsNullOrEmpty(albumInfo.Title))
                {
                    SetTextValue("TE_ALBUM", albumInfo.Title);
                }

                if (!string.IsNullOrEmpty(albumInfo.Version))
                {
                    SetTextValue("TE_ALBUM_VER", albumInfo.Version);
                }

                // Release type value 0 is treated as unset, so Merge cannot reset a field to the
                // enum's zero value.
                if (albumInfo.ReleaseType > 0)
                {
                    SetReleaseTypeValue("TE_RELEASETYPE", albumInfo.ReleaseType);
                }

                if (!string.IsNullOrEmpty(albumInfo.Series))
                {
                    SetTextValue("TE_PARTOFSERIES", albumInfo.Series);
                }

                break;
            }
            case PluginMergeMode.Overwrite:
            {
                // Overwrite writes genre, and ISRC from Barcode, which Merge does not. It leaves
                // the current and total CD fields alone.
                SetTextValue("TE_LABEL", albumInfo.Publisher);
                SetTextValue("TE_CATALOGNUMBER", albumInfo.CatalogNumber);
                SetIntValue("TE_RELEASEYEAR", albumInfo.ReleaseYear);
                SetTextValue("TE_ALBUMARTIST", albumInfo.AlbumArtist);
                SetTextValue("TE_ALBUM", albumInfo.Title);
                SetTextValue("TE_ALBUM_VER", albumInfo.Version);
                SetTextValue("TE_GENRE", albumInfo.Genre);
                SetTextValue("TE_ISRC", albumInfo.Barcode);
                SetReleaseTypeValue("TE_RELEASETYPE", albumInfo.ReleaseType);
                SetTextValue("TE_PARTOFSERIES", albumInfo.Series);

                break;
            }
            // Default mode fills only fields that are still empty (text) or not above zero
            // (numbers). Merge overwrites only with non-empty or positive plugin values.
            // Overwrite overwrites even with empty values.
            case default(PluginMergeMode):
            {
                // GetTextValue returns empty for a missing or non-text control, so such fields
                // count as empty here. The following SetTextValue then finds nothing to set.
                if (string.IsNullOrEmpty(GetTextValue("TE_LABEL")))
                {
                    SetTextValue("TE_LABEL", albumInfo.Publisher);
                }

                if (string.IsNullOrEmpty(GetTextValue("TE_CATALOGNUMBER")))
                {
                    SetTextValue("TE_CATALOGNUMBER", albumInfo.CatalogNumber);
                }

                // GetIntValue returns -1 for a missing control or an empty value, so "<= 0" covers
                // unset, zero and absent alike.
                if (GetIntValue("TE_RELEASEYEAR") <= 0)
                {
                    SetIntValue("TE_RELEASEYEAR", albumInfo.ReleaseYear);
                }

                if (string.IsNullOrEmpty(GetTextValue("TE_ALBUMARTIST")))
                {
                    SetTextValue("TE_ALBUMARTIST", albumInfo.AlbumArtist);
                }

                if (string.IsNullOrEmpty(GetTextValue("TE_ALBUM")))
                {
                    SetTextValue("TE_ALBUM", albumInfo.Title);
                }

                if (string.IsNullOrEmpty(GetTextValue("TE_ALBUM_VER")))
                {
                    SetTextValue("TE_ALBUM_VER", albumInfo.Version);
                }

                if (GetIntValue("TE_CURRENTCD") <= 0)
                {
                    SetIntValue("TE_CURRENTCD", albumInfo.CurrentCD);
                }

                if (GetIntValue("TE_TOTALCDS") <= 0)
                {
                    SetIntValue("TE_TOTALCDS", albumInfo.TotalCDs);
                }

                if (string.IsNullOrEmpty(GetTextValue("TE_PARTOFSERIES")))
                {
                    SetTextValue("TE_PARTOFSERIES", albumInfo.Series);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Only an ApTextControl yields text. A null or empty key, an unknown key, or any other control
    /// kind, including ApButtonTextControl, gives string.Empty.
    /// </summary>
    public string GetTextValue(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        UIElement ue = FindObjectByTag(key);

        if (ue is ApTextControl textControl)
        {
            return textControl.ComboBox.Text;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns -1 as the "no value" sentinel in four cases: a null or empty key, no
    /// ApNumericControl with that key, an empty up-down, or an exception. Any fractional part is
    /// dropped by the int cast, for example 2001.6 becomes 2001.
    /// </summary>
    public int GetIntValue(string key)
    {
        try
        {
            if (string.IsNullOrEmpty(key))
            {
                return -1;
            }

            var ue = FindObjectByTag(key);

            if (ue != null)
            {
                if (ue is ApNumericControl nc)
                {
                    if (!nc.UpDown.Value.HasValue)
                    {
                        return -1;
                    }
                    return (int)nc.UpDown.Value.Value;
                }
            }
            return -1;
        }
        catch
        {
            // Failures such as a RootControl without a Grid are logged as a warning rather than
            // thrown, and callers see -1.
            Infrastructure.Bootstrapper.ServiceLocator.Instance.Log.Warning("Could not set AlbPane " + key);
            return -1;
        }
    }

    /// <summary>
    /// Sets the field's combo box text, and with propagate also runs the lost-focus processing and
    /// copies the result to every track tag. Text search is switched off while the text is assigned
    /// and switched back on afterwards. A key with no text or button-text control does nothing.
    /// </summary>
    public void SetTextValue(string key, string value, bool propagate = false)
    {
        var ue = FindObjectByTag(key);

        if (ue is ApTextControl textControl)
        {
            textControl.ComboBox.IsTextSearchEnabled = false;
            textControl.ComboBox.Text = value;

            if (propagate)
            {
                // OnLostFocus may rewrite the combo box text through capitalization. The loop
                // below therefore reads ComboBox.Text back instead of using value, so tags get the
                // processed text.
                OnLostFocus(key, value, textControl.ComboBox);
                string pi = GetPropName(key);

                // GetPropName returns null for unmapped keys, and that null name is what gets
                // passed to SetPropValue.
                foreach (TagItem item in _trackListControl.ViewModel.Tags)
                {
                    item.SetPropValue(pi, textControl.ComboBox.Text);
                }
            }
            textControl.ComboBox.IsTextSearchEnabled = true;
        }
        else if (ue is ApButtonTextControl buttonControl)
        {
            // Button-text fields take the same propagate path, but text search is not toggled for
            // them.
            buttonControl.ComboBox.Text = value;

            if (propagate)
            {
                OnLostFocus(key, value, buttonControl.ComboBox);
                string pi = GetPropName(key);

                foreach (TagItem item in _trackListControl.ViewModel.Tags)
                {
                    item.SetPropValue(pi, buttonControl.ComboBox.Text);
                }
            }
        }
    }

    /// <summary>
    /// Only an ApNumericControl is set; any other key is ignored.
    /// </summary>
    public void SetIntValue(string key, int value)
    {
        var ue = FindObjectByTag(key);

        if (ue is ApNumericControl nc)
        {
            nc.UpDown.Value = value;
        }
    }

    /// <summary>
    /// The enum's numeric value becomes the selected index, so the combo box items must be in the
    /// same order as PluginReleaseTypes.
    /// </summary>
    public void SetReleaseTypeValue(string key, PluginReleaseTypes releaseType)
    {
        var ue = FindObjectByTag(key);

        if (ue is ApReleaseTypeControl rc)
        {
            rc.ComboBox.SelectedIndex = (int)releaseType;
        }
    }

    #endregion

    #region Event Handlers

    public static bool EditTemplate(bool isCdRipper)
    {
        return ApEditTemplateWindow.ChangeApTemplate(isCdRipper);
    }

    /// <summary>
    /// Reads the first item of the track list's Tags into the controls, with handlers muted by
    /// BlockPropagation. An empty list, or a null list (through the ?. below), returns before
    /// anything changes.
    /// </summary>
    public void PopulateFromViewModel()
    {
        if (_trackListControl.ViewModel.Tags != null &&
            !_trackListControl.ViewModel.Tags.Any())
        {
            return;
        }

        var selectedItem = _trackListControl.ViewModel.Tags?.FirstOrDefault();

        if (selectedItem == null)
        {
            return;
        }

        var ti = selectedItem;

        BlockPropagation = true;

        try
        {
            var g = (Grid)RootControl.Content;

            // A null Content leaves g null, and "i < null" is false, so the loop does not run.
            // Content that is not a Grid throws at the cast and is caught below.
            for (var i = 0; i < g?.Children.Count; i++)
            {
                var ch = g.Children[i];

                if (ch is ApTextControl textControl)
                {
                    var tag = (string)textControl.Tag;

                    string propName = GetPropName(tag);
                    textControl.ComboBox.IsTextSearchEnabled = false;
                    // Text search is off during the assignment, as in SetTextValue.
                    textControl.ComboBox.Text = (string)ti.GetPropValue(propName);
                    textControl.ComboBox.IsTextSearchEnabled = true;
                }
                else if (ch is ApButtonTextControl buttonTextControl)
                {
                    var tag = (string)buttonTextControl.Tag;

                    string propName = GetPropName(tag);
                    buttonTextControl.ComboBox.Text = (string)ti.GetPropValue(propName);
                }
                else if (ch is ApReleaseTypeControl releaseType)
                {
                    // Release type is read from the item's ReleaseType directly, not through
                    // GetPropName. Its numeric value is used as the combo index.
                    releaseType.ComboBox.SelectedIndex = (int)ti.ReleaseType;
                }
                else if (ch is ApNumericControl numericControl)
                {
                    var tag = (string)numericControl.Tag;
                    string propName = GetPropName(tag);

                    // The value is unboxed to int. A property of another type or a null throws,
                    // and the catch ends the loop, so later controls keep their old values.
                    numericControl.UpDown.Value = (int)ti.GetPropValue(propName);
                }
            }
        }
        catch (Exception ex)
        {
            Infrastructure.Bootstrapper.ServiceLocator.Instance.Log.Warning("Error executing: PopulateFromViewModel: " + ex.Message);
        }

        // Reset after the try/catch, so a logged failure does not leave the handlers muted.
        BlockPropagation = false;
    }

    /// <summary>
    /// For every text and button-text field, the current text is added to ContentDataSources under
    /// the field's tag, and the control's UpdateDataContents is called. Numeric and release-type
    /// fields are skipped. Errors are logged, not thrown.
    /// </summary>
    public void StoreContents()
    {
        try
        {
            var g = (Grid)RootControl.Content;

            for (var i = 0; i < g?.Children.Count; i++)
            {
                var ch = g.Children[i];

                if (ch is ApTextControl textControl)
                {
                    var tag = (string)textControl.Tag;

                    textControl.ComboBox.IsTextSearchEnabled = false;
                    ContentDataSources.Instance.AddToList(tag, textControl.ComboBox.Text);
                    textControl.ComboBox.IsTextSearchEnabled = true;
                    textControl.UpdateDataContents();
                }
                else if (ch is ApButtonTextControl buttonTextControl)
                {
                    var tag = (string)buttonTextControl.Tag;

                    ContentDataSources.Instance.AddToList(tag, buttonTextControl.ComboBox.Text);
                    buttonTextControl.UpdateDataContents();
                }
            }
        }
        catch (Exception ex)
        {
            Infrastructure.Bootstrapper.ServiceLocator.Instance.Log.Warning("Error executing: StoreContents: " + ex.Message);
        }
    }

    /// <summary>
    /// Handler for numeric and release-type fields. index carries the selected index for
    /// TE_RELEASETYPE and the number itself for year and disc fields. For example, TE_TOTALCDS with
    /// 2 sets TotalCds = 2 on every tag. Tags is enumerated without a null check, and unlisted keys
    /// do nothing.
    /// </summary>
    private void OnSelectionChanged(string key, int index)
    {
        if (BlockPropagation)
        {
            return;
        }

        switch (key)
        {
            case "TE_RELEASETYPE":
            {
                foreach (TagItem item in _trackListControl.ViewModel.Tags)
                {
                    // The index goes through byte, so only 0 to 255 carries over unchanged.
                    item.ReleaseType = (ZalreLia.Abstractions.Types.ReleaseTypes)((byte)index);
                }

                // Besides each track's tag, the release type of the view model's active album is
                // updated.
                _trackListControl.ViewModel.UpdateReleaseTypeForActiveAlbum((byte)index);

                break;
            }
            case "TE_RELEASEYEAR":
            {
                foreach (TagItem item in _trackListControl.ViewModel.Tags)
                {
                    item.ReleaseYear = index;
                }

                break;
            }
            case "TE_CURRENTCD":
            {
                foreach (TagItem item in _trackListControl.ViewModel.Tags)
                {
                    item.CurrentCd = index;
                }

                break;
            }
            case "TE_TOTALCDS":
            {
                foreach (TagItem item in _trackListControl.ViewModel.Tags)
                {
                    item.TotalCds = index;
                }

                break;
            }
            case "TE_RECORDINGYEAR":
            {
                foreach (TagItem item in _trackListControl.ViewModel.Tags)
                {
                    item.RecordingYear = index;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Post-processing when a text field loses focus. If the capitalizer is active, the combo box
    /// text is rewritten using that field's capitalization type. If AutoSetSortOrder is on, album
    /// and album-artist fields then fill their sort-order field from the processed text.
    /// </summary>
    private void OnLostFocus(string key, string data, RadComboBox comboBox)
    {
        if (BlockPropagation)
        {
            return;
        }

        if (HeliumGlobal.Instance.CapitalizerActive)
        {
            IWordReplacerCapitalizer wordReplacerCapitalizer =
                Infrastructure.Bootstrapper.ServiceLocator.Instance.WordReplacerCapitalizer;
            comboBox.Text =
                wordReplacerCapitalizer.Process(comboBox.Text, CapitalizationFieldSettings.Instance.GetCapitalizationType(key));
        }

        if (HeliumGlobal.Instance.AutoSetSortOrder)
        {
            var conversionDictionary = new Dictionary<string, string>
            {
                { "TE_ALBUM", "TE_ALBUM_SORT_ORDER" },
                { "TE_ALBUMARTIST", "TE_ALBUM_ARTIST_SORT_ORDER" }
            };

            string sortOrderTag;
            // Only TE_ALBUM and TE_ALBUMARTIST have sort-order partners; other keys stop here.
            if (!conversionDictionary.TryGetValue(key, out sortOrderTag))
            {
                return;
            }

            var control = FindObjectByTag(sortOrderTag);

            // The sort-order field is set only if it exists as an ApTextControl; otherwise nothing
            // changes.
            if (control is ApTextControl textControl)
            {
                textControl.ComboBox.Text = SortOrderHelper.GetSortOrder(comboBox.Text);
            }
        }
    }

    /// <summary>
    /// Shift+Enter on a genre or label combo box opens the multi-value editor, and Shift+Enter is
    /// marked handled for every field. A plain Tab is marked handled. A plain Enter moves focus to
    /// the next element, so Enter steps through the fields. Other keys pass through untouched.
    /// </summary>
    private void OnKeyUp(string key, object sender, KeyEventArgs e)
    {
        if (BlockPropagation)
        {
            return;
        }

        if (e.Key == Key.Enter &&
            (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
        {
            if (sender is RadComboBox)
            {
                switch (key)
                {
                    case "TE_GENRE":
                    case "TE_LABEL":
                    {
                        EditGenreLabel(key);

                        break;
                    }
                }
            }

            e.Handled = true;
            return;
        }

        switch (e.Key)
        {
            case Key.Tab:
            {
                e.Handled = true;

                break;
            }
            case Key.Enter:
            {
                var tr = new TraversalRequest(FocusNavigationDirection.Next);
                (Keyboard.FocusedElement as UIElement)?.MoveFocus(tr);

                e.Handled = true;

                break;
            }
        }
    }

    /// <summary>
    /// Maps a field key to the TagItem property name used with GetPropValue and SetPropValue. An
    /// unknown key returns null; TE_SOFTWARESETTINGS from the default template has no entry, for
    /// example. The dictionary is rebuilt on each call.
    /// </summary>
    private static string GetPropName(string key)
    {
        var conversionDictionary = new Dictionary<string, string>
        {
            { "TE_ALBUM", "Album" },
            { "TE_ALBUMSUBTITLE", "AlbumSubtitle" },
            { "TE_ALBUMARTIST", "AlbumArtist" },
            { "TE_GENRE", "Genre" },
            { "TE_LABEL", "Label" },
            { "TE_RELEASETYPE", "ReleaseType" },
            { "TE_CATALOGNUMBER", "CatalogNumber" },
            { "TE_RELEASEYEAR", "ReleaseYear" },
            { "TE_RECORDINGYEAR", "RecordingYear" },
            { "TE_ALBUM_SORT_ORDER", "AlbumSortOrder" },
            { "TE_ALBUM_ARTIST_SORT_ORDER", "AlbumArtistSortOrder" },
            { "TE_ALBUM_VER", "AlbumVersion" },
            { "TE_COPYRIGHT", "Copyright" },
            { "TE_CUSTOM1", "Custom1" },
            { "TE_CUSTOM2", "Custom2" },
            { "TE_CUSTOM3", "Custom3" },
            { "TE_CUSTOM4", "Custom4" },
            { "TE_CUSTOM5", "Custom5" },
            { "TE_CUSTOM6", "Custom6" },
            { "TE_CUSTOM7", "Custom7" },
            { "TE_CUSTOM8", "Custom8" },
            { "TE_CUSTOM9", "Custom9" },
            { "TE_CUSTOM10", "Custom10" },
            { "TE_ISRC", "Isrc" },
            { "TE_CONDUCTOR", "Conductor" },
            { "TE_MEDIA", "Media" },
            { "TE_CURRENTCD", "CurrentCd" },
            { "TE_TOTALCDS", "TotalCds" },
            { "TE_COMPOSER", "Composer" },
            { "TE_PARTOFSERIES", "PartOfSeries" },
            { "TE_GROUPING", "Grouping" },
            { "TE_LANGUAGE", "Language" }
        };

        string propName;
        return !conversionDictionary.TryGetValue(key, out propName) ? null : propName;
    }

    private void OnTextChanged(string key, string data)
    {
        if (BlockPropagation)
        {
            return;
        }

        if (_trackListControl.ViewModel.Tags == null)
        {
            return;
        }

        // Keys without a property name stop here, so SetPropValue never receives a null name from
        // this path.
        if (GetPropName(key) is not {} propName)
        {
            return;
        }

        // Each text change is written straight to every tag item, so typing updates all tracks as
        // it happens. The null-forgiving operator relies on the null check above.
        foreach (TagItem item in _trackListControl.ViewModel.Tags!)
        {
            item.SetPropValue(propName, data);
        }
    }

    /// <summary>
    /// Works only when the field is an ApButtonTextControl. The modal dialog starts with the
    /// current text, and its result replaces the text only when DialogResult is true; null counts
    /// as cancel.
    /// </summary>
    private void EditGenreLabel(string tag)
    {
        var editWindow = new EditMultipleGenreLabelWindow();
        var control = FindObjectByTag(tag);

        if (control is ApButtonTextControl cnt)
        {
            editWindow.EditMode = tag == "TE_GENRE" ? MultipleEditMode.Genre : MultipleEditMode.Label;
            editWindow.Indata = cnt.ComboBox.Text;
            editWindow.ShowDialog();

            if (editWindow.DialogResult.GetValueOrDefault())
            {
                cnt.ComboBox.Text = editWindow.ResultContent;
            }
        }
    }

    /// <summary>
    /// Button click handler for fields. The button's Tag names the field, and sender must be a
    /// Button or the cast throws. Only genre and label have an action.
    /// </summary>
    private void ActionEventHandler(object sender, RoutedEventArgs e)
    {
        if (BlockPropagation)
        {
            return;
        }

        string tag = ((Button)sender).Tag as string;

        switch (tag)
        {
            case "TE_GENRE":
            case "TE_LABEL":
            {
                EditGenreLabel(tag);

                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Linear scan of the grid's direct children; the first child whose Tag equals tag wins. Only
    /// the four Ap control kinds contribute a tag, and other children get string.Empty, which a
    /// null tag never matches. No match returns null. A null Content makes the Children access
    /// throw, and non-Grid content fails the cast.
    /// </summary>
    private UIElement FindObjectByTag(string tag)
    {
        var grid = (Grid)RootControl.Content;

        for (int i = 0; i < grid.Children.Count; i++)
        {
            var child = grid.Children[i];
            string controlTag = string.Empty;

            switch (child)
            {
                case ApTextControl textControl:
                    controlTag = (string)textControl.Tag;

                    break;
                case ApButtonTextControl buttonTextControl:
                    controlTag = (string)buttonTextControl.Tag;

                    break;
                case ApNumericControl numericControl:
                    controlTag = (string)numericControl.Tag;

                    break;
                case ApReleaseTypeControl releaseTypeControl:
                    controlTag = (string)releaseTypeControl.Tag;

                    break;
            }

            if (string.Equals(controlTag, tag))
            {
                return child;
            }
        }

        return null;
    }
}
