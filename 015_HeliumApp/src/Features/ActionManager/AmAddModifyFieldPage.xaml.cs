/*
 * Edits the options of an add/modify-field action: a field picker, plus either a release-type list
 * or a text box, depending on the field. Populate loads an existing holder into the controls.
 * IsValid decides whether the current input can become a holder, and GetHolder builds it. Rating
 * and temperature are parsed with the invariant culture in both places, so the two agree. Every
 * selection or text change calls RefreshUi so the host can read IsValid again.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Features.ActionManager.Holders;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Options of "add/modify field": the field and its new value. Text fields take a template (TagToString),
/// number fields an expression; the release type is picked from a list, rating and temperature are typed.
/// </summary>
public partial class AmAddModifyFieldPage : Page, IActionPage
{
    private readonly ActionManagerFields _fields = new();

    public AmAddModifyFieldPage()
    {
        InitializeComponent();
        // Only editable fields are offered, sorted by display name.
        FieldComboBox.ItemsSource = _fields.Fields.Where(x => x.CanEdit).OrderBy(x => x.DisplayName).ToList();
        ReleaseTypeComboBox.ItemsSource = Enum.GetValues<ReleaseTypes>();
    }

    private ActionManagerFieldType? SelectedFieldType => (FieldComboBox.SelectedItem as ActionManagerField)?.FieldType;

    public void Populate(IActionManagerHolder holder)
    {
        // Looks up the holder's field type in the full field list; when nothing matches, the
        // selection is cleared.
        FieldComboBox.SelectedItem = _fields.Fields.FirstOrDefault(x => x.FieldType == holder.FieldType);
        ReleaseTypeComboBox.SelectedItem = holder.SelectedReleaseType;
        // Rating and temperature are shown as invariant-culture numbers, for example 4.5 rather
        // than 4,5; every other field shows the holder's Content text.
        ContentTb.Text = holder.FieldType switch
        {
            ActionManagerFieldType.Rating => holder.SelectedRating.ToString(CultureInfo.InvariantCulture),
            ActionManagerFieldType.Temperature => holder.SelectedTemperature.ToString(CultureInfo.InvariantCulture),
            _ => holder.Content
        };
    }

    public IActionManagerHolder GetHolder()
    {
        // Content always takes the raw text, even for the typed fields, which also get their
        // parsed values below.
        var holder = new AddModifyFieldActionHolder
        {
            ActionType = ActionManagerActionType.AddModifyField,
            FieldType = SelectedFieldType!.Value,
            Content = ContentTb.Text
        };
        // GetHolder relies on IsValid being true. With no field selected, SelectedFieldType!.Value
        // throws, and Parse throws on any text that TryParse rejects.
        switch (holder.FieldType)
        {
            case ActionManagerFieldType.ReleaseType:
                holder.SelectedReleaseType = (ReleaseTypes)ReleaseTypeComboBox.SelectedItem;
                break;
            case ActionManagerFieldType.Rating:
                holder.SelectedRating = int.Parse(ContentTb.Text, CultureInfo.InvariantCulture);
                break;
            case ActionManagerFieldType.Temperature:
                holder.SelectedTemperature = float.Parse(ContentTb.Text, CultureInfo.InvariantCulture);
                break;
        }
        return holder;
    }

    /// <summary>
    /// No field selected means invalid. For Rating, "7" passes but "7.5" fails the Integer style.
    /// For Temperature, "36.6" passes but "36,6" fails, because Float allows no group separators.
    /// </summary>
    public bool IsValid => SelectedFieldType switch
    {
        null => false,
        ActionManagerFieldType.ReleaseType => ReleaseTypeComboBox.SelectedItem != null,
        ActionManagerFieldType.Rating => int.TryParse(ContentTb.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _),
        ActionManagerFieldType.Temperature => float.TryParse(ContentTb.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out _),
        _ => true
    };

    public Action RefreshUi { get; set; }

    /// <summary>
    /// Swaps the release-type list and the text box so that only the input the chosen field needs
    /// is visible.
    /// </summary>
    private void Selection_OnChanged(object sender, SelectionChangedEventArgs e)
    {
        var isReleaseType = SelectedFieldType == ActionManagerFieldType.ReleaseType;
        ReleaseTypeComboBox.Visibility = isReleaseType ? Visibility.Visible : Visibility.Collapsed;
        ContentTb.Visibility = isReleaseType ? Visibility.Collapsed : Visibility.Visible;
        RefreshUi?.Invoke();
    }

    private void ContentTb_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        RefreshUi?.Invoke();
    }
}
