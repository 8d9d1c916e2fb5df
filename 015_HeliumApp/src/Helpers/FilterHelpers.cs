/*
 * Drives one filter condition row through three stages. PopulateValueCombos fills the fixed value
 * lists, the OnSelectionChanged handlers show or collapse inputs as the user picks a field and an
 * operator, and ToHolder and SetDataFromHolder carry the condition between the inputs and an
 * AdvancedSearchFieldHolder. Many values travel as combo positions, so each list's order must
 * agree with how the holder's values are read back. Every method takes the same set of controls
 * from its caller. IsValid reports whether the row has a field and operator, and ToLinqExpression
 * turns a holder into the query text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;
using Telerik.Windows.Controls;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Helpers;

/// <summary>
/// One filter condition row (field, operator, values) of the filter bars: which inputs each field type and operator
/// shows, and the condition read from and written to the inputs as an AdvancedSearchFieldHolder.
/// </summary>
public static class FilterHelpers
{
    /// <summary>The condition as the query engine's SQL condition, which the filtered views hand to their business.</summary>
    extension(AdvancedSearchFieldHolder holder)
    {
        // The shared query engine is asked on every read and nothing is cached, so a holder
        // changed after one read gives a new string on the next.
        public string ToLinqExpression => ServiceLocator.Instance.QueryEngine.HolderToQuery(holder);
    }

    /// <summary>Fills the value lists: stars 0-5, release types, quality 0-10, popularity 0-4, file types, date units.</summary>
    public static void PopulateValueCombos(RadComboBox rating1, RadComboBox rating2, RadComboBox releaseType,
        RadComboBox quality1, RadComboBox quality2, RadComboBox popularity1, RadComboBox popularity2,
        RadComboBox fileType, RadComboBox dateUnit)
    {
        // Item i is the text of i, so the SelectedIndex that ToHolder stores as a rating parameter
        // is the star count itself: picking "3" stores 3.
        var stars = Enumerable.Range(0, 6).Select(x => x.ToString()).ToList();
        rating1.ItemsSource = stars;
        rating2.ItemsSource = stars;
        // ToHolder stores the position in this name list as ReleaseTypeParam, not the name.
        releaseType.ItemsSource = Enum.GetNames(typeof(ReleaseTypes));
        // Eleven items, 0 to 10, where again the position equals the shown value.
        var quality = Enumerable.Range(0, 11).Select(x => x.ToString()).ToList();
        quality1.ItemsSource = quality;
        quality2.ItemsSource = quality;
        // Five items, 0 to 4, with position equal to value.
        var popularity = Enumerable.Range(0, 5).Select(x => x.ToString()).ToList();
        popularity1.ItemsSource = popularity;
        popularity2.ItemsSource = popularity;
        fileType.ItemsSource = Enum.GetNames(typeof(AudioFileTypes));
        // ToHolder casts this list's selected position to DynamicDateTypes and SetDataFromHolder
        // casts back, so each position here stands for the enum value of the same number.
        dateUnit.ItemsSource = Enum.GetNames(typeof(DynamicDateTypes));
    }

    /// <summary>A field is chosen and, for its type, an operator.</summary>
    public static bool IsValid(RadComboBox fieldCombo, RadComboBox textOperator, RadComboBox intOperator,
        RadComboBox boolOperator, RadComboBox ratingOperator, RadComboBox releaseTypeOperator,
        RadComboBox qualityOperator, RadComboBox lengthOperator, RadComboBox popularityOperator,
        RadComboBox fileTypeOperator, RadComboBox dateOperator)
    {
        // No selection, or an item of another type, means the row is incomplete.
        if (fieldCombo.SelectedItem is not AdvancedSearchField field) return false;
        // Only the operator combo of the field's own type is checked; the others may keep
        // selections from an earlier field without changing the result.
        var combo = field.FieldType switch
        {
            AdvancedSearchType.Textual => textOperator,
            AdvancedSearchType.Numeric => intOperator,
            AdvancedSearchType.Boolean => boolOperator,
            AdvancedSearchType.Rating => ratingOperator,
            AdvancedSearchType.ReleaseType => releaseTypeOperator,
            AdvancedSearchType.Quality => qualityOperator,
            AdvancedSearchType.SongLength => lengthOperator,
            AdvancedSearchType.Popularity => popularityOperator,
            AdvancedSearchType.FileType => fileTypeOperator,
            AdvancedSearchType.Date => dateOperator,
            _ => null
        };
        // Value inputs are not looked at, so a row with an operator but an empty value still
        // returns true; an unknown field type gives null and so false.
        return combo?.SelectedItem != null;
    }

    /// <summary>Shows the panel of the chosen field's type and collapses the others (all of them when none is chosen).</summary>
    public static void FieldCombo_OnSelectionChanged(RadComboBox fieldCombo, Grid textContent, Grid valueContent,
        Grid boolContent, Grid ratingContent, Grid releaseTypeContent, Grid qualityContent, Grid lengthContent,
        Grid popularityContent, Grid fileTypeContent, Grid dateContent)
    {
        // Null when nothing, or something other than a field, is selected; null matches none of
        // the types, so every panel collapses.
        var type = (fieldCombo.SelectedItem as AdvancedSearchField)?.FieldType;
        Show(textContent, type == AdvancedSearchType.Textual);
        Show(valueContent, type == AdvancedSearchType.Numeric);
        Show(boolContent, type == AdvancedSearchType.Boolean);
        Show(ratingContent, type == AdvancedSearchType.Rating);
        Show(releaseTypeContent, type == AdvancedSearchType.ReleaseType);
        Show(qualityContent, type == AdvancedSearchType.Quality);
        Show(lengthContent, type == AdvancedSearchType.SongLength);
        Show(popularityContent, type == AdvancedSearchType.Popularity);
        Show(fileTypeContent, type == AdvancedSearchType.FileType);
        Show(dateContent, type == AdvancedSearchType.Date);
    }

    /// <summary>"is empty" and "is not empty" take no text.</summary>
    public static void TextOperatorCombo_OnSelectionChanged(RadComboBox combo, TextBox parameter)
    {
        // A selection of another type leaves the text box as it is.
        if (combo.SelectedItem is not TextualArgumentField op) return;
        // For IsEmpty and IsNotEmpty the box collapses but keeps its text, and ToHolder still
        // copies that text into TextualParam.
        Show(parameter, op.Operator is not (TextOperators.IsEmpty or TextOperators.IsNotEmpty));
    }

    /// <summary>
    /// A range shows both values with the separator, IsEmpty and IsNotEmpty hide all three, and any
    /// other operator shows only the first value.
    /// </summary>
    public static void IntOperatorCombo_OnSelectionChanged(RadComboBox combo, UIElement value1, UIElement separator, UIElement value2)
    {
        if (combo.SelectedItem is not NumericalArgumentField op) return;
        ShowRange(value1, separator, value2, op.Operator == ValueOperators.IsInTheRange,
            op.Operator is ValueOperators.IsEmpty or ValueOperators.IsNotEmpty);
    }

    /// <summary>
    /// Same layout rules as the numeric handler, applied to rating operators.
    /// </summary>
    public static void RatingOperatorCombo_OnSelectionChanged(RadComboBox combo, UIElement value1, UIElement separator, UIElement value2)
    {
        if (combo.SelectedItem is not RatingArgumentField op) return;
        ShowRange(value1, separator, value2, op.Operator == RatingOperators.IsInTheRange,
            op.Operator is RatingOperators.IsEmpty or RatingOperators.IsNotEmpty);
    }

    /// <summary>
    /// Same layout rules as the numeric handler, applied to quality operators.
    /// </summary>
    public static void QualityOperatorCombo_OnSelectionChanged(RadComboBox combo, UIElement value1, UIElement separator, UIElement value2)
    {
        if (combo.SelectedItem is not QualityArgumentField op) return;
        ShowRange(value1, separator, value2, op.Operator == QualityOperators.IsInTheRange,
            op.Operator is QualityOperators.IsEmpty or QualityOperators.IsNotEmpty);
    }

    /// <summary>
    /// Length has no empty operators here, so the first value always shows once a length operator
    /// is selected.
    /// </summary>
    public static void LengthOperatorCombo_OnSelectionChanged(RadComboBox combo, UIElement value1, UIElement separator, UIElement value2)
    {
        if (combo.SelectedItem is not LengthArgumentField op) return;
        ShowRange(value1, separator, value2, op.Operator == LengthOperators.IsInTheRange, false);
    }

    /// <summary>
    /// Same layout rules as the numeric handler, applied to popularity operators.
    /// </summary>
    public static void PopularityOperatorCombo_OnSelectionChanged(RadComboBox combo, UIElement value1, UIElement separator, UIElement value2)
    {
        if (combo.SelectedItem is not PopularityArgumentField op) return;
        ShowRange(value1, separator, value2, op.Operator == PopularityOperators.IsInTheRange,
            op.Operator is PopularityOperators.IsEmpty or PopularityOperators.IsNotEmpty);
    }

    /// <summary>
    /// Unlike the other operator handlers, a non-matching selection also acts: anything that is not
    /// a FileTypeArgumentField, including no selection, collapses the value.
    /// </summary>
    public static void FileTypeOperatorCombo_OnSelectionChanged(RadComboBox combo, UIElement value)
    {
        Show(value, combo.SelectedItem is FileTypeArgumentField);
    }

    /// <summary>"in the last" takes an amount and a unit, a range two dates, "is empty" nothing, the rest one date.</summary>
    public static void DateOperatorCombo_OnSelectionChanged(RadComboBox combo, UIElement date1, UIElement separator,
        UIElement date2, UIElement dynamicUnit, UIElement dynamicAmount)
    {
        // A selection of another type leaves all five inputs untouched.
        if (combo.SelectedItem is not DateArgumentField op) return;
        // InTheLast and NotInTheLast use the amount and unit instead of dates.
        var dynamic = op.Operator is DateOperators.InTheLast or DateOperators.NotInTheLast;
        Show(dynamicUnit, dynamic);
        Show(dynamicAmount, dynamic);
        // The none flag is also true for the dynamic operators, so the dates hide whenever amount
        // and unit show; NotInTheLast, for example, shows unit and amount and collapses date1,
        // separator and date2.
        ShowRange(date1, separator, date2, op.Operator == DateOperators.IsInTheRange,
            dynamic || op.Operator is DateOperators.IsEmpty or DateOperators.IsNotEmpty);
    }

    /// <summary>The condition the inputs hold; null when no field is chosen.</summary>
    public static AdvancedSearchFieldHolder ToHolder(RadComboBox fieldCombo, RadComboBox textOperator, TextBox textParameter,
        RadComboBox intOperator, RadNumericUpDown intParameter1, RadNumericUpDown intParameter2, RadComboBox boolOperator,
        RadComboBox ratingOperator, RadComboBox ratingValue1, RadComboBox ratingValue2,
        RadComboBox releaseTypeOperator, RadComboBox releaseTypeValue,
        RadComboBox qualityOperator, RadComboBox qualityValue1, RadComboBox qualityValue2,
        RadComboBox lengthOperator, RadMaskedDateTimeInput lengthParam1, RadMaskedDateTimeInput lengthParam2,
        RadComboBox popularityOperator, RadComboBox popularityValue1, RadComboBox popularityValue2,
        RadComboBox fileTypeOperator, RadComboBox fileTypeValue,
        RadComboBox dateOperator, RadMaskedDateTimeInput dateParameter1, RadMaskedDateTimeInput dateParameter2,
        RadNumericUpDown dateDynamicParameter1, RadComboBox dateDynamicArgument)
    {
        if (fieldCombo.SelectedItem is not AdvancedSearchField field) return null;
        // Only the members for the chosen field's type are filled; the rest keep their defaults,
        // whatever the hidden inputs of other types hold.
        var holder = new AdvancedSearchFieldHolder { AdvancedSearchField = field };
        switch (field.FieldType)
        {
            case AdvancedSearchType.Textual:
                // The as cast gives null when no operator of this type is selected, so a holder
                // can carry a null operator.
                holder.TextualOperator = textOperator.SelectedItem as TextualArgumentField;
                holder.TextualParam = textParameter.Text;
                break;
            case AdvancedSearchType.Numeric:
                holder.NumericalOperator = intOperator.SelectedItem as NumericalArgumentField;
                // The numeric inputs hold double?; ToInt truncates toward zero and keeps null for
                // an empty input.
                holder.ValueParam1 = ToInt(intParameter1.Value);
                // The second value is copied even when the operator is not a range and its input
                // is collapsed.
                holder.ValueParam2 = ToInt(intParameter2.Value);
                break;
            case AdvancedSearchType.Boolean:
                holder.BoolOperator = boolOperator.SelectedItem as BoolArgumentField;
                break;
            case AdvancedSearchType.Rating:
                holder.RatingOperator = ratingOperator.SelectedItem as RatingArgumentField;
                // SelectedIndex is -1 when nothing is picked, so -1 is stored rather than null;
                // otherwise the index equals the star count.
                holder.RatingParam1 = ratingValue1.SelectedIndex;
                holder.RatingParam2 = ratingValue2.SelectedIndex;
                break;
            case AdvancedSearchType.ReleaseType:
                holder.ReleaseTypeOperator = releaseTypeOperator.SelectedItem as ReleaseTypeArgumentField;
                // Position in the ReleaseTypes name list, or -1 with no selection.
                holder.ReleaseTypeParam = releaseTypeValue.SelectedIndex;
                break;
            case AdvancedSearchType.Quality:
                holder.QualityOperator = qualityOperator.SelectedItem as QualityArgumentField;
                // Index equals the quality value from 0 to 10, or -1.
                holder.QualityParam1 = qualityValue1.SelectedIndex;
                holder.QualityParam2 = qualityValue2.SelectedIndex;
                break;
            case AdvancedSearchType.SongLength:
                holder.LengthOperator = lengthOperator.SelectedItem as LengthArgumentField;
                // Length is stored as the masked input's text, not its DateTime Value;
                // SetDataFromHolder turns that text back into seconds through the query engine.
                holder.LengthParam1 = lengthParam1.Text;
                holder.LengthParam2 = lengthParam2.Text;
                break;
            case AdvancedSearchType.Popularity:
                holder.PopularityOperator = popularityOperator.SelectedItem as PopularityArgumentField;
                // Index equals the popularity value from 0 to 4, or -1.
                holder.PopularityParam1 = popularityValue1.SelectedIndex;
                holder.PopularityParam2 = popularityValue2.SelectedIndex;
                break;
            case AdvancedSearchType.FileType:
                holder.FileTypeOperator = fileTypeOperator.SelectedItem as FileTypeArgumentField;
                // Position in the AudioFileTypes name list, or -1.
                holder.FileTypeParam = fileTypeValue.SelectedIndex;
                break;
            case AdvancedSearchType.Date:
                holder.DateOperator = dateOperator.SelectedItem as DateArgumentField;
                // Both dates and the dynamic amount and unit are stored whatever the date operator
                // is.
                holder.DateParam1 = dateParameter1.Value;
                holder.DateParam2 = dateParameter2.Value;
                holder.DynamicDateParam = ToInt(dateDynamicParameter1.Value);
                // Math.Max turns an unselected unit (-1) into 0, so the holder carries the first
                // DynamicDateTypes value instead of a cast of -1.
                holder.DynamicDateType = (DynamicDateTypes)Math.Max(0, dateDynamicArgument.SelectedIndex);
                break;
        }
        return holder;
    }

    /// <summary>Puts a stored condition back into the inputs; a field the lists no longer hold leaves them as they are.</summary>
    public static void SetDataFromHolder(AdvancedSearchFieldHolder data, RadComboBox fieldCombo, RadComboBox textOperator,
        TextBox textParameter, RadComboBox intOperator, RadNumericUpDown intParameter1, RadNumericUpDown intParameter2,
        RadComboBox boolOperator, RadComboBox ratingOperator, RadComboBox ratingValue1, RadComboBox ratingValue2,
        RadComboBox releaseTypeOperator, RadComboBox releaseTypeValue,
        RadComboBox qualityOperator, RadComboBox qualityValue1, RadComboBox qualityValue2,
        RadComboBox lengthOperator, RadMaskedDateTimeInput lengthParam1, RadMaskedDateTimeInput lengthParam2,
        RadComboBox popularityOperator, RadComboBox popularityValue1, RadComboBox popularityValue2,
        RadComboBox fileTypeOperator, RadComboBox fileTypeValue,
        RadComboBox dateOperator, RadMaskedDateTimeInput dateParameter1, RadMaskedDateTimeInput dateParameter2,
        RadNumericUpDown dateDynamicParameter1, RadComboBox dateDynamicArgument)
    {
        // A null holder, or one without a field, leaves every input unchanged.
        if (data?.AdvancedSearchField == null) return;
        var fields = SearchFieldTypes.SearchFieldsFilter;
        // Matched by Name rather than by reference; if names repeat, the first match wins.
        var field = fields.FirstOrDefault(x => x.Name == data.AdvancedSearchField.Name);
        if (field == null) return;
        // The position in SearchFieldsFilter is used as the combo index, which relies on the field
        // combo showing that list in the same order.
        fieldCombo.SelectedIndex = fields.IndexOf(field);

        switch (field.FieldType)
        {
            case AdvancedSearchType.Textual:
                // Operators are matched by their Operator value; when none matches, Select leaves
                // the combo's selection as it was.
                Select(textOperator, SearchFieldTypes.TextualContentOperators, x => x.Operator == data.TextualOperator?.Operator);
                textParameter.Text = data.TextualParam;
                break;
            case AdvancedSearchType.Numeric:
                Select(intOperator, SearchFieldTypes.NumericalContentOperators, x => x.Operator == data.NumericalOperator?.Operator);
                // The int? values go straight into the double? inputs, and a null passes through
                // as an empty Value.
                intParameter1.Value = data.ValueParam1;
                intParameter2.Value = data.ValueParam2;
                break;
            case AdvancedSearchType.Boolean:
                Select(boolOperator, SearchFieldTypes.BoolContentOperators, x => x.Operator == data.BoolOperator?.Operator);
                break;
            case AdvancedSearchType.Rating:
                Select(ratingOperator, SearchFieldTypes.RatingContentOperators, x => x.Operator == data.RatingOperator?.Operator);
                // A stored null becomes -1, which clears the selection; the -1 that ToHolder
                // stores for no selection comes back the same way.
                ratingValue1.SelectedIndex = data.RatingParam1 ?? -1;
                ratingValue2.SelectedIndex = data.RatingParam2 ?? -1;
                break;
            case AdvancedSearchType.ReleaseType:
                Select(releaseTypeOperator, SearchFieldTypes.ReleaseTypeContentOperators, x => x.Operator == data.ReleaseTypeOperator?.Operator);
                releaseTypeValue.SelectedIndex = data.ReleaseTypeParam ?? -1;
                break;
            case AdvancedSearchType.Quality:
                Select(qualityOperator, SearchFieldTypes.QualityContentOperators, x => x.Operator == data.QualityOperator?.Operator);
                qualityValue1.SelectedIndex = data.QualityParam1 ?? -1;
                qualityValue2.SelectedIndex = data.QualityParam2 ?? -1;
                break;
            case AdvancedSearchType.SongLength:
                Select(lengthOperator, SearchFieldTypes.LengthContentOperators, x => x.Operator == data.LengthOperator?.Operator);
                var queryEngine = ServiceLocator.Instance.QueryEngine;
                // The stored text becomes seconds added to today's midnight, so the masked input
                // holds the length as a time of day: if LengthStringToInt returns 210, Value is
                // today at 00:03:30.
                lengthParam1.Value = DateTime.Today.AddSeconds(queryEngine.LengthStringToInt(data.LengthParam1));
                // The stored text is then set as well, replacing whatever text the new Value
                // produced.
                lengthParam1.Text = data.LengthParam1;
                lengthParam2.Value = DateTime.Today.AddSeconds(queryEngine.LengthStringToInt(data.LengthParam2));
                lengthParam2.Text = data.LengthParam2;
                break;
            case AdvancedSearchType.Popularity:
                Select(popularityOperator, SearchFieldTypes.PopularityContentOperators, x => x.Operator == data.PopularityOperator?.Operator);
                popularityValue1.SelectedIndex = data.PopularityParam1 ?? -1;
                popularityValue2.SelectedIndex = data.PopularityParam2 ?? -1;
                break;
            case AdvancedSearchType.FileType:
                Select(fileTypeOperator, SearchFieldTypes.FileTypeContentOperators, x => x.Operator == data.FileTypeOperator?.Operator);
                fileTypeValue.SelectedIndex = data.FileTypeParam ?? -1;
                break;
            case AdvancedSearchType.Date:
                // Date operators are looked up in DateTypeOperatorsFilter, the filter variant of
                // the date operator list.
                Select(dateOperator, SearchFieldTypes.DateTypeOperatorsFilter, x => x.Operator == data.DateOperator?.Operator);
                dateParameter1.Value = data.DateParam1;
                dateParameter2.Value = data.DateParam2;
                dateDynamicParameter1.Value = data.DynamicDateParam;
                // Casts the unit back to its position; because ToHolder stored Math.Max(0, index),
                // a unit that was never picked returns as the first entry.
                dateDynamicArgument.SelectedIndex = (int)data.DynamicDateType;
                break;
        }
    }

    /// <summary>
    /// Selects by position in items, so items must be the list the combo shows, in the same order;
    /// no match leaves the selection unchanged.
    /// </summary>
    private static void Select<T>(RadComboBox combo, List<T> items, Func<T, bool> match)
    {
        var item = items.FirstOrDefault(match);
        if (item != null) combo.SelectedIndex = items.IndexOf(item);
    }

    /// <summary>
    /// The cast truncates toward zero: 4.9 becomes 4 and -2.7 becomes -2.
    /// </summary>
    private static int? ToInt(double? value) => value.HasValue ? (int)value.Value : null;

    /// <summary>
    /// Collapsed rather than Hidden, so an input that is not shown takes no layout space.
    /// </summary>
    private static void Show(UIElement element, bool visible) =>
        element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// none wins over range: with both true all three collapse, and with neither only value1 shows.
    /// </summary>
    private static void ShowRange(UIElement value1, UIElement separator, UIElement value2, bool range, bool none)
    {
        Show(value1, !none);
        Show(separator, range && !none);
        Show(value2, range && !none);
    }
}
