/*
 * Edits a single filter condition: the user picks a field, then an operator from the combo that
 * matches the field's type, then one or two values. Choosing a field shows one of ten content
 * panels, and choosing an operator shows or hides that panel's value inputs. Each such change ends
 * in UpdateUi, which passes the change on to whoever set OnFilterUpdate. ToHolder reads the
 * current selections into a new AdvancedSearchFieldHolder, and SetDataFromHolder writes one back
 * into the controls, so a saved filter can be shown and edited again. IsValid lets a caller check
 * for a chosen field and operator before asking for ToHolder.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Types;
using Helium.App.ContentDatasources;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;
using Telerik.Windows.Controls;


namespace Helium.App.UserControls;

public partial class FieldFilterUserControl : UserControl
{
    /// <summary>
    /// Callback raised by UpdateUi, with this control as sender and EventArgs.Empty. It is a
    /// settable property, not an event, so assigning a handler replaces any earlier one instead of
    /// adding to it. While it is null, changes are not reported to anyone.
    /// </summary>
    public EventHandler OnFilterUpdate { get; set; }

    public FieldFilterUserControl()
    {
        // InitializeComponent creates the named combos, panels and inputs from the XAML, so it
        // must run before the lines below that fill them.
        this.InitializeComponent();

        // The field list and each operator list come from the same SearchFieldTypes collections
        // that SetDataFromHolder searches, so a position found in one of those lists is also the
        // right index in its combo.
        this.FieldCombo.ItemsSource = SearchFieldTypes.SearchFieldsForFilter;

        this.TextOperatorCombo.ItemsSource = SearchFieldTypes.TextualContentOperators;
        this.IntOperatorCombo.ItemsSource = SearchFieldTypes.NumericalContentOperators;
        this.BoolOperatorCombo.ItemsSource = SearchFieldTypes.BoolContentOperators;
        this.RatingOperatorCombo.ItemsSource = SearchFieldTypes.RatingContentOperators;
        this.ReleaseTypeOperatorCombo.ItemsSource = SearchFieldTypes.ReleaseTypeContentOperators;
        this.QualityOperatorCombo.ItemsSource = SearchFieldTypes.QualityContentOperators;
        this.LengthOperatorCombo.ItemsSource = SearchFieldTypes.LengthContentOperators;
        this.PopularityOperatorCombo.ItemsSource = SearchFieldTypes.PopularityContentOperators;
        this.FileTypeOperatorCombo.ItemsSource = SearchFieldTypes.FileTypeContentOperators;
        this.DateOperatorCombo.ItemsSource = SearchFieldTypes.DateTypeOperatorsForFilter;

        // The values are saved as positions (stars 0-5, release type and quality codes, popularity 0-10 as the
        // query engine reads them) and the file type as the item's code.
        var values = ContentDataSources.Instance;
        // Range(0, 6) yields 0 to 5 and Range(0, 11) yields 0 to 10, so each item's index equals
        // its value. For example, index 4 in a rating combo is four stars, and ToHolder can store
        // SelectedIndex directly.
        this.RatingValue1.ItemsSource = this.RatingValue2.ItemsSource = Enumerable.Range(0, 6).ToList();
        this.ReleaseTypeValue.ItemsSource = values.ReleaseTypeCollection;
        // The two quality combos share one collection, as do the two rating and the two popularity
        // combos, so both ends of a range offer the same choices in the same order.
        this.QualityValue1.ItemsSource = this.QualityValue2.ItemsSource = values.QualitiesCollection;
        this.PopularityValue1.ItemsSource = this.PopularityValue2.ItemsSource = Enumerable.Range(0, 11).ToList();
        this.FileTypeValue.ItemsSource = values.FileTypeCollection;
        // ToHolder reads the selected file type's code, so the list starts on its first entry.
        this.FileTypeValue.SelectedIndex = 0;
    }

    /// <summary>
    /// Clears only the chosen field. Afterwards IsValid is false and ToHolder returns null, while
    /// the operator and value selections inside the panels keep whatever they held.
    /// </summary>
    public void Reset()
    {
        this.FieldCombo.SelectedItem = null;
    }

    /// <summary>
    /// A row is valid once a field is chosen and, for field types with an operator combo, an
    /// operator is chosen. Parameter values are not checked. An unknown field type is never valid.
    /// </summary>
    public bool IsValid
    {
        get
        {
            if (this.FieldCombo.SelectedItem == null)
                return false;

            var @field = this.FieldCombo.SelectedItem as AdvancedSearchField;
            
            // Only the operator combo that belongs to the current field type is checked. An
            // operator still selected in another type's combo from an earlier field choice does
            // not make the row valid.
            switch(@field.FieldType)
            {
                case AdvancedSearchType.Textual:
                    if (this.TextOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.Numeric:
                    if (this.IntOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.Boolean:
                    if (this.BoolOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.Rating:
                    if (this.RatingOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.ReleaseType:
                    if (this.ReleaseTypeOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.Quality:
                    if (this.QualityOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.SongLength:
                    if (this.LengthOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.Popularity:
                    if (this.PopularityOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.FileType:
                    if (this.FileTypeOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                case AdvancedSearchType.Date:
                    if (this.DateOperatorCombo.SelectedItem == null)
                        return false;

                    return true;
                default:
                    return false;
            }
        }
    }

    private void UpdateUi()
    {
        // The null check lets the control work with no listener attached. Every handler calls this
        // after it has set visibility, so a listener that reads IsValid or ToHolder sees the new
        // state.
        if (OnFilterUpdate != null)
            OnFilterUpdate(this, EventArgs.Empty);
    }

    /// <summary>
    /// Exactly one panel is visible for each field type, and none for a cleared field. Each case
    /// sets all ten panels so that no panel from a previous field stays visible.
    /// </summary>
    private void FieldCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var field = this.FieldCombo.SelectedItem as AdvancedSearchField;

        // A cleared field hides every panel and returns before UpdateUi, so clearing the field
        // raises no OnFilterUpdate.
        if (field == null)
        {
            this.TextContent.Visibility = Visibility.Hidden;
            this.ValueContent.Visibility = Visibility.Hidden;
            this.BoolContent.Visibility = Visibility.Hidden;
            this.RatingContent.Visibility = Visibility.Hidden;
            this.ReleaseTypeContent.Visibility = Visibility.Hidden;
            this.QualityContent.Visibility = Visibility.Hidden;
            this.LengthContent.Visibility = Visibility.Hidden;
            this.PopularityContent.Visibility = Visibility.Hidden;
            this.FileTypeContent.Visibility = Visibility.Hidden;
            this.DateContent.Visibility = Visibility.Hidden;

            return;
        }

        // Panels are set to Hidden, not Collapsed, so WPF keeps reserving their layout space.
        // Switching fields clears no operator or value, so going back to an earlier field shows
        // that panel's old selections. A field type without a case leaves the panels as they were
        // but still reaches UpdateUi.
        switch (field.FieldType)
        {
            case AdvancedSearchType.Textual:
                this.TextContent.Visibility = Visibility.Visible;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.Numeric:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Visible;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.Boolean:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Visible;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.Rating:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Visible;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.ReleaseType:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Visible;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.Quality:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Visible;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.SongLength:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Visible;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.Popularity:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Visible;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.FileType:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Visible;
                this.DateContent.Visibility = Visibility.Hidden;
                break;
            case AdvancedSearchType.Date:
                this.TextContent.Visibility = Visibility.Hidden;
                this.ValueContent.Visibility = Visibility.Hidden;
                this.BoolContent.Visibility = Visibility.Hidden;
                this.RatingContent.Visibility = Visibility.Hidden;
                this.ReleaseTypeContent.Visibility = Visibility.Hidden;
                this.QualityContent.Visibility = Visibility.Hidden;
                this.LengthContent.Visibility = Visibility.Hidden;
                this.PopularityContent.Visibility = Visibility.Hidden;
                this.FileTypeContent.Visibility = Visibility.Hidden;
                this.DateContent.Visibility = Visibility.Visible;
                break;
        }

        this.UpdateUi();
    }

    private void TextOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var op = this.TextOperatorCombo.SelectedItem as TextualArgumentField;

        // When the operator combo is cleared, the parameter box keeps its visibility and no update
        // is raised.
        if(op == null)
            return;

        switch(op.Operator)
        {
            // Every operator that compares against a string needs the text box. The two emptiness
            // tests take no argument.
            case TextOperators.Contains:
            case TextOperators.DoesNotContain:
            case TextOperators.Is:
            case TextOperators.IsNot:
            case TextOperators.StartsWith:
            case TextOperators.EndsWith:
                this.TextParameter.Visibility = Visibility.Visible;
                break;
            case TextOperators.IsEmpty:
            case TextOperators.IsNotEmpty:
                // Hiding the box does not clear it: ToHolder still copies TextParameter.Text into
                // the holder whatever the operator is.
                this.TextParameter.Visibility = Visibility.Hidden;
                break;
        }

        this.UpdateUi();
    }

    private void IntOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var op = this.IntOperatorCombo.SelectedItem as NumericalArgumentField;

        // A range shows both inputs and the separator. A single-bound comparison shows only the
        // first input.
        switch (op.Operator)
        {
            // Switching from IsInTheRange to IsAtLeast hides the second input and the separator
            // but keeps their value, and ToHolder still stores it in ValueParam2.
            case ValueOperators.Is:
            case ValueOperators.IsNot:
            case ValueOperators.IsAtLeast:
            case ValueOperators.IsAtMost:
                this.IntParameter1.Visibility = Visibility.Visible;
                this.IntTextSepatator.Visibility = Visibility.Hidden;
                this.IntParameter2.Visibility = Visibility.Hidden;
                break;
            case ValueOperators.IsInTheRange:
                this.IntParameter1.Visibility = Visibility.Visible;
                this.IntTextSepatator.Visibility = Visibility.Visible;
                this.IntParameter2.Visibility = Visibility.Visible;
                break;
            // The emptiness tests take no number, so all three controls are hidden.
            case ValueOperators.IsEmpty:
            case ValueOperators.IsNotEmpty:
                this.IntParameter1.Visibility = Visibility.Hidden;
                this.IntTextSepatator.Visibility = Visibility.Hidden;
                this.IntParameter2.Visibility = Visibility.Hidden;
                break;
        }

        this.UpdateUi();
    }

    private void BoolOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A boolean condition stores only its operator, and ToHolder reads no value for it, so
        // there is nothing to show or hide and the listener is just told.
        this.UpdateUi();
    }

    private void RatingOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var op = this.RatingOperatorCombo.SelectedItem as RatingArgumentField;

        // Same layout rule as the numeric operators, applied to the two rating combos. ToHolder
        // reads both SelectedIndex values no matter which of them are visible.
        switch (op.Operator)
        {
            case RatingOperators.Is:
            case RatingOperators.IsNot:
            case RatingOperators.IsAtLeast:
            case RatingOperators.IsAtMost:
                this.RatingValue1.Visibility = Visibility.Visible;
                this.RatingTextSepatator.Visibility = Visibility.Hidden;
                this.RatingValue2.Visibility = Visibility.Hidden;
                break;
            case RatingOperators.IsInTheRange:
                this.RatingValue1.Visibility = Visibility.Visible;
                this.RatingTextSepatator.Visibility = Visibility.Visible;
                this.RatingValue2.Visibility = Visibility.Visible;
                break;
            case RatingOperators.IsEmpty:
            case RatingOperators.IsNotEmpty:
                this.RatingValue1.Visibility = Visibility.Hidden;
                this.RatingTextSepatator.Visibility = Visibility.Hidden;
                this.RatingValue2.Visibility = Visibility.Hidden;
                break;
        }

        this.UpdateUi();
    }

    private void ReleaseTypeOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Release type has one value combo that is never hidden here, so a new operator only needs
        // to reach the listener.
        this.UpdateUi();
    }

    private void QualityOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var op = this.QualityOperatorCombo.SelectedItem as QualityArgumentField;

        // Same layout rule for the two quality combos. The hidden second combo keeps its selection
        // and ToHolder still stores it.
        switch (op.Operator)
        {
            case QualityOperators.Is:
            case QualityOperators.IsNot:
            case QualityOperators.IsAtLeast:
            case QualityOperators.IsAtMost:
                this.QualityValue1.Visibility = Visibility.Visible;
                this.QualityTextSepatator.Visibility = Visibility.Hidden;
                this.QualityValue2.Visibility = Visibility.Hidden;
                break;
            case QualityOperators.IsInTheRange:
                this.QualityValue1.Visibility = Visibility.Visible;
                this.QualityTextSepatator.Visibility = Visibility.Visible;
                this.QualityValue2.Visibility = Visibility.Visible;
                break;
            case QualityOperators.IsEmpty:
            case QualityOperators.IsNotEmpty:
                this.QualityValue1.Visibility = Visibility.Hidden;
                this.QualityTextSepatator.Visibility = Visibility.Hidden;
                this.QualityValue2.Visibility = Visibility.Hidden;
                break;
        }

        this.UpdateUi();
    }

    private void LengthOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var op = this.LengthOperatorCombo.SelectedItem as LengthArgumentField;

        // Length has no emptiness case here. Only the five listed operators change the inputs, and
        // any other operator value leaves the three controls as they were before UpdateUi runs.
        switch (op.Operator)
        {
            case LengthOperators.Is:
            case LengthOperators.IsNot:
            case LengthOperators.IsAtLeast:
            case LengthOperators.IsAtMost:
                this.LengthParam1.Visibility = Visibility.Visible;
                this.LengthTextSepatator.Visibility = Visibility.Hidden;
                this.LengthParam2.Visibility = Visibility.Hidden;
                break;
            case LengthOperators.IsInTheRange:
                this.LengthParam1.Visibility = Visibility.Visible;
                this.LengthTextSepatator.Visibility = Visibility.Visible;
                this.LengthParam2.Visibility = Visibility.Visible;
                break;
        }

        this.UpdateUi();
    }

    private void PopularityOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var op = this.PopularityOperatorCombo.SelectedItem as PopularityArgumentField;

        // Same layout rule for the two popularity combos, whose index is the popularity value from
        // 0 to 10.
        switch (op.Operator)
        {
            case PopularityOperators.Is:
            case PopularityOperators.IsNot:
            case PopularityOperators.IsAtLeast:
            case PopularityOperators.IsAtMost:
                this.PopularityValue1.Visibility = Visibility.Visible;
                this.PopularityTextSepatator.Visibility = Visibility.Hidden;
                this.PopularityValue2.Visibility = Visibility.Hidden;
                break;
            case PopularityOperators.IsInTheRange:
                this.PopularityValue1.Visibility = Visibility.Visible;
                this.PopularityTextSepatator.Visibility = Visibility.Visible;
                this.PopularityValue2.Visibility = Visibility.Visible;
                break;
            case PopularityOperators.IsEmpty:
            case PopularityOperators.IsNotEmpty:
                this.PopularityValue1.Visibility = Visibility.Hidden;
                this.PopularityTextSepatator.Visibility = Visibility.Hidden;
                this.PopularityValue2.Visibility = Visibility.Hidden;
                break;
        }

        this.UpdateUi();
    }
    
    private void FileTypeOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // File type uses one value combo that stays visible, so the operator change is only
        // reported.
        this.UpdateUi();
    }

    private void DateOperatorCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var op = this.DateOperatorCombo.SelectedItem as DateArgumentField;

        // Same layout rule for the two date pickers. ToHolder stores both Value properties
        // whatever is shown.
        switch (op.Operator)
        {
            case DateOperators.Is:
            case DateOperators.IsNot:
            case DateOperators.IsAtLeast:
            case DateOperators.IsAtMost:
                this.DateParameter1.Visibility = Visibility.Visible;
                this.DateTextSepatator.Visibility = Visibility.Hidden;
                this.DateParameter2.Visibility = Visibility.Hidden;
                break;
            case DateOperators.IsInTheRange:
                this.DateParameter1.Visibility = Visibility.Visible;
                this.DateTextSepatator.Visibility = Visibility.Visible;
                this.DateParameter2.Visibility = Visibility.Visible;
                break;
            case DateOperators.IsEmpty:
            case DateOperators.IsNotEmpty:
                this.DateParameter1.Visibility = Visibility.Hidden;
                this.DateTextSepatator.Visibility = Visibility.Hidden;
                this.DateParameter2.Visibility = Visibility.Hidden;
                break;
        }

        this.UpdateUi();
    }

    /// <summary>
    /// Turns a missing value into 0. Used as a SelectedIndex, 0 picks the first entry of a value
    /// combo.
    /// </summary>
    private static int SafeInt(int? data)
    {
        return data ?? 0;
    }
    /// <summary>
    /// For a nullable double the cast drops the fraction toward zero: 3.9 gives 3, -2.7 gives -2,
    /// and null gives 0.
    /// </summary>
    private static int SafeInt(double? data)
    {
        return (int)(data ?? 0);
    }

    /// <summary>
    /// Restores a row in the order the user builds it: first the field, then the operator, then the
    /// values. That way the operator handlers have set the value inputs' visibility before the
    /// values arrive.
    /// </summary>
    public void SetDataFromHolder(AdvancedSearchFieldHolder data)
    {
        // A null holder clears the field with index -1, the same state for which ToHolder reports
        // null.
        if (data == null)
        {
            this.FieldCombo.SelectedIndex = -1;
            return;
        }

        var fields = SearchFieldTypes.SearchFieldsForFilter;

        // The field is matched by Name, not by reference, so a holder whose AdvancedSearchField is
        // a separate instance still finds its list entry. An unknown name returns and leaves the
        // row untouched.
        var field = fields.FirstOrDefault(x => x.Name.Equals(data.AdvancedSearchField.Name));

        if (field == null)
            return;

        this.FieldCombo.SelectedIndex = fields.IndexOf(field);

        // The switch uses the holder's field type. In each case the operator is looked up by its
        // Operator value in the same list the combo shows, and its position in that list becomes
        // the combo index. An operator that is not found leaves the combo's selection as it was.
        switch (data.AdvancedSearchField.FieldType)
        {
            case AdvancedSearchType.Textual:
                var opSearchTypesText = SearchFieldTypes.TextualContentOperators;

                // With no operator stored, the textual case returns before it restores the
                // parameter text.
                if (data.TextualOperator == null)
                    return;

                var op = opSearchTypesText.FirstOrDefault(x => x.Operator == data.TextualOperator.Operator);

                if (op != null)
                    this.TextOperatorCombo.SelectedIndex = opSearchTypesText.IndexOf(op);

                this.TextParameter.Text = data.TextualParam;
                break;
            case AdvancedSearchType.Numeric:
                var opSearchTypesInt = SearchFieldTypes.NumericalContentOperators;

                var numericalOp = opSearchTypesInt.FirstOrDefault(x => x.Operator == data.NumericalOperator.Operator);

                if (numericalOp != null)
                    this.IntOperatorCombo.SelectedIndex = opSearchTypesInt.IndexOf(numericalOp);

                // Both numeric inputs are restored even for single-bound operators, so a hidden
                // second value comes back too.
                this.IntParameter1.Value = data.ValueParam1;
                this.IntParameter2.Value = data.ValueParam2;
                
                break;
            case AdvancedSearchType.Boolean:
                var opSearchTypeBool = SearchFieldTypes.BoolContentOperators;
                var opBool = opSearchTypeBool.FirstOrDefault(x => x.Operator == data.BoolOperator.Operator);

                if (opBool == null)
                    return;

                this.BoolOperatorCombo.SelectedIndex = opSearchTypeBool.IndexOf(opBool);

                break;
            case AdvancedSearchType.Rating:
                var opSearchRatingTypesInt = SearchFieldTypes.RatingContentOperators;

                var ratingOp = opSearchRatingTypesInt.FirstOrDefault(x => x.Operator == data.RatingOperator.Operator);

                if (ratingOp != null)
                    this.RatingOperatorCombo.SelectedIndex = opSearchRatingTypesInt.IndexOf(ratingOp);

                // Stored values are positions and go straight back into SelectedIndex. A
                // RatingParam1 of 3 selects the fourth item, which is 3, and a missing value
                // becomes 0 through SafeInt.
                this.RatingValue1.SelectedIndex = SafeInt(data.RatingParam1);
                this.RatingValue2.SelectedIndex = SafeInt(data.RatingParam2);
                break;
            case AdvancedSearchType.ReleaseType:
                var opSearchReleaseTypeTypesInt = SearchFieldTypes.ReleaseTypeContentOperators;

                var releasetypeOp = opSearchReleaseTypeTypesInt.FirstOrDefault(x => x.Operator == data.ReleaseTypeOperator.Operator);

                if (releasetypeOp != null)
                    this.ReleaseTypeOperatorCombo.SelectedIndex = opSearchReleaseTypeTypesInt.IndexOf(releasetypeOp);

                // The release type is stored as its position in ReleaseTypeCollection, which is
                // what ToHolder writes from SelectedIndex.
                this.ReleaseTypeValue.SelectedIndex = SafeInt(data.ReleaseTypeParam);
                break;
            case AdvancedSearchType.Quality:
                var opSearchQualityTypesInt = SearchFieldTypes.QualityContentOperators;

                var qualityOp = opSearchQualityTypesInt.FirstOrDefault(x => x.Operator == data.QualityOperator.Operator);

                if (qualityOp != null)
                    this.QualityOperatorCombo.SelectedIndex = opSearchQualityTypesInt.IndexOf(qualityOp);

                this.QualityValue1.SelectedIndex = SafeInt(data.QualityParam1);
                this.QualityValue2.SelectedIndex = SafeInt(data.QualityParam2);

                break;
            case AdvancedSearchType.SongLength:
                var opSearchLengthTypesInt = SearchFieldTypes.LengthContentOperators;
                // The query engine supplies LengthStringToInt, which turns a stored length string
                // into the seconds used below.
                var qe = ServiceLocator.Instance.QueryEngine;

                var lengthOp = opSearchLengthTypesInt.FirstOrDefault(x => x.Operator == data.LengthOperator.Operator);

                if (lengthOp != null)
                    this.LengthOperatorCombo.SelectedIndex = opSearchLengthTypesInt.IndexOf(lengthOp);

                var now = DateTime.Now;
                // The length picker holds a time of day: today's midnight plus the length in
                // seconds. If LengthStringToInt returns 185, the value is 00:03:05 today. Building
                // the date from the year, month and day alone drops the current time of day.
                var date = new DateTime(now.Year, now.Month, now.Day);

                int lengthParam20 = qe.LengthStringToInt(data.LengthParam1);
                date = date.AddSeconds(lengthParam20);
                this.LengthParam1.Value = date;
                // Text is written after Value, and ToHolder reads Text, so the stored string is
                // what comes back out of the row.
                this.LengthParam1.Text = data.LengthParam1;

                // A fresh midnight is built for the second bound, so the first length is not added
                // onto it.
                date = new DateTime(now.Year, now.Month, now.Day);
                int lengthParam21 = qe.LengthStringToInt(data.LengthParam2);
                date = date.AddSeconds(lengthParam21);
                this.LengthParam2.Value = date;
                this.LengthParam2.Text = data.LengthParam2;

                break;
            case AdvancedSearchType.Popularity:
                var opSearchPopularityTypesInt = SearchFieldTypes.PopularityContentOperators;

                var popularityOp = opSearchPopularityTypesInt.FirstOrDefault(x => x.Operator == data.PopularityOperator.Operator);

                if (popularityOp != null)
                    this.PopularityOperatorCombo.SelectedIndex = opSearchPopularityTypesInt.IndexOf(popularityOp);

                this.PopularityValue1.SelectedIndex = SafeInt(data.PopularityParam1);
                this.PopularityValue2.SelectedIndex = SafeInt(data.PopularityParam2);

                break;
            case AdvancedSearchType.FileType:
                var opSearchFileTypesInt = SearchFieldTypes.FileTypeContentOperators;

                var fileTypeOp = opSearchFileTypesInt.FirstOrDefault(x => x.Operator == data.FileTypeOperator.Operator);

                if (fileTypeOp != null)
                    this.FileTypeOperatorCombo.SelectedIndex = opSearchFileTypesInt.IndexOf(fileTypeOp);

                // File type is stored as a code, not a position, so the code is searched for among
                // the bound items. With items whose codes are 7, 3 and 9, a stored 3 selects index
                // 1. On a match the return ends the whole method. With no match the combo keeps
                // its current selection, which starts as the first entry set in the constructor.
                int filetype = SafeInt(data.FileTypeParam);

                int i = 0;
                foreach(AteFiletypeItem item in this.FileTypeValue.ItemsSource)
                {
                    if(item.FileType == filetype)
                    {
                        this.FileTypeValue.SelectedIndex = i;
                        return;
                    }
                    i++;
                }
                break;
            case AdvancedSearchType.Date:
                var opSearchDateTypesInt = SearchFieldTypes.DateTypeOperatorsForFilter;

                var dateOp = opSearchDateTypesInt.FirstOrDefault(x => x.Operator == data.DateOperator.Operator);

                if (dateOp != null)
                    this.DateOperatorCombo.SelectedIndex = opSearchDateTypesInt.IndexOf(dateOp);

                // Dates are restored exactly as stored, with no conversion.
                this.DateParameter1.Value = data.DateParam1;
                this.DateParameter2.Value = data.DateParam2;
                break;
        }
    }

    public AdvancedSearchFieldHolder ToHolder
    {
        // Builds a new holder on every read. It fills the field, the operator and only the values
        // that belong to that field's type, and leaves all other holder properties at their
        // defaults.
        get
        {
            var afh = new AdvancedSearchFieldHolder();
            afh.AdvancedSearchField = this.FieldCombo.SelectedItem as AdvancedSearchField;
            // No field means there is no condition to describe, so null is returned.
            if (afh.AdvancedSearchField == null)
                return null;

            switch (afh.AdvancedSearchField.FieldType)
            {
                case AdvancedSearchType.Textual:
                    // An unselected operator comes through the as-cast as null. IsValid reports
                    // that case, so callers can check it first.
                    afh.TextualOperator = this.TextOperatorCombo.SelectedItem as TextualArgumentField;
                    afh.TextualParam = this.TextParameter.Text;
                    break;
                case AdvancedSearchType.Numeric:
                    afh.NumericalOperator =
                        this.IntOperatorCombo.SelectedItem as NumericalArgumentField;
                    // Numeric inputs pass through SafeInt, so an empty input is stored as 0.
                    afh.ValueParam1 = SafeInt(this.IntParameter1.Value);
                    afh.ValueParam2 = SafeInt(this.IntParameter2.Value);
                    break;
                case AdvancedSearchType.Boolean:
                    afh.BoolOperator = this.BoolOperatorCombo.SelectedItem as BoolArgumentField;
                    break;
                case AdvancedSearchType.Rating:
                   afh.RatingOperator = this.RatingOperatorCombo.SelectedItem as RatingArgumentField;
                    // SelectedIndex is stored, which equals the star count because the list runs
                    // from 0 to 5. If nothing is selected, it is -1.
                    afh.RatingParam1 = this.RatingValue1.SelectedIndex;
                    afh.RatingParam2 = this.RatingValue2.SelectedIndex;
                    break;
                case AdvancedSearchType.ReleaseType:
                    afh.ReleaseTypeOperator = this.ReleaseTypeOperatorCombo.SelectedItem as ReleaseTypeArgumentField;
                    afh.ReleaseTypeParam = this.ReleaseTypeValue.SelectedIndex;
                    break;
                case AdvancedSearchType.Quality:
                    afh.QualityOperator = this.QualityOperatorCombo.SelectedItem as QualityArgumentField;
                    afh.QualityParam1 = this.QualityValue1.SelectedIndex;
                    afh.QualityParam2 = this.QualityValue2.SelectedIndex;
                    break;
                case AdvancedSearchType.SongLength:
                    afh.LengthOperator = this.LengthOperatorCombo.SelectedItem as LengthArgumentField;
                    // Length is stored as the picker's Text, which SetDataFromHolder turns back
                    // into a time through LengthStringToInt.
                    afh.LengthParam1 = this.LengthParam1.Text;
                    afh.LengthParam2 = this.LengthParam2.Text;
                    break;
                case AdvancedSearchType.Popularity:
                    afh.PopularityOperator = this.PopularityOperatorCombo.SelectedItem as PopularityArgumentField;
                    afh.PopularityParam1 = this.PopularityValue1.SelectedIndex;
                    afh.PopularityParam2 = this.PopularityValue2.SelectedIndex;
                    break;
                case AdvancedSearchType.FileType:
                    afh.FileTypeOperator = this.FileTypeOperatorCombo.SelectedItem as FileTypeArgumentField;
                    AteFiletypeItem item = this.FileTypeValue.SelectedItem as AteFiletypeItem;
                    // The code of the selected item is stored, not its index, and
                    // SetDataFromHolder searches for that code when it restores the row.
                    afh.FileTypeParam = item.FileType;
                    break;
                case AdvancedSearchType.Date:
                    afh.DateOperator = this.DateOperatorCombo.SelectedItem as DateArgumentField;
                    // Date values are copied as they are, and both are stored whatever the
                    // operator.
                    afh.DateParam1 = this.DateParameter1.Value;
                    afh.DateParam2 = this.DateParameter2.Value;
                    break;
            }

            return afh;
        }
    }

    private void FileTypeValue_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Of the value inputs, only the file type combo has a change handler in this class, so
        // among value edits only its changes are reported to OnFilterUpdate from here.
        this.UpdateUi();
    }
}
