/*
 * Enums for label templates and the label view: template fields, field renderings (text, year
 * link, URL, label link), grouping and sort fields.
 */
using System.Windows.Controls;
using Helium.App.Models.Properties;

namespace Helium.App.Models.Templates
{
#nullable enable
#pragma warning disable CS1591
    public enum LabelVisualFields
    {
        None = 0, // Must be here for default record to show none.
        LabelName = 1,
        Country = 2,
        FormedBornYear = 3,
        DisabandedDiedYear = 4,
        LabelUrl = 5,
        ContactInfo = 6,
        ParentLabel = 7,
    }

    public enum LabelTemplateFieldTypes
    {
        Text = 0,
        YearLink = 1,
        Url = 2,
        LabelLink = 3
    }

    // Grouping and Sorting
    public enum LabelViewGroupingFields
    {
        None = 0,
    }

    public enum LabelViewSortFields
    {
        None = 0,
        LabelName = 1,
        Country = 2,
        FormedBornYear = 3,
        DisabandedDiedYear = 4,
    }
    #pragma warning restore CS1591
    #nullable restore
}
