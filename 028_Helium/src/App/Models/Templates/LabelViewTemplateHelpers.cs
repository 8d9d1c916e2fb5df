/*
 * Maps label display fields to how they render, what value they show and their caption, and stores
 * a label view's grouping, sort and field choices. The three switch helpers each take one
 * LabelVisualFields value, and ContentByField also reads the matching property from a HeliumLabel.
 * LabelViewTemplate only holds data: a grouping with its direction, three label sort keys and
 * three album detail sort keys, each with a descending flag, and seven visual field slots.
 */
using Helium.App.Models.Types;

namespace Helium.App.Models.Templates
{
    public static class LabelViewTemplateHelpers
    {
        /// <summary>
        /// Only the parent label and the two year fields map to link types and the website to Url;
        /// every other value, including any field without a case, falls back to Text.
        /// </summary>
        public static LabelTemplateFieldTypes GetFieldType(LabelVisualFields f) => f switch
        {
            LabelVisualFields.LabelName => LabelTemplateFieldTypes.Text,
            LabelVisualFields.Country => LabelTemplateFieldTypes.Text,
            LabelVisualFields.LabelUrl => LabelTemplateFieldTypes.Url,
            LabelVisualFields.ContactInfo => LabelTemplateFieldTypes.Text,
            LabelVisualFields.ParentLabel => LabelTemplateFieldTypes.LabelLink,
            LabelVisualFields.FormedBornYear => LabelTemplateFieldTypes.YearLink,
            LabelVisualFields.DisabandedDiedYear => LabelTemplateFieldTypes.YearLink,
            _ => LabelTemplateFieldTypes.Text
        };

        /// <summary>
        /// Formed and Disbanded are converted with ToString, while the other cases return the
        /// label's string property as it is; fields without a case give an empty string.
        /// </summary>
        public static string ContentByField(LabelVisualFields f, HeliumLabel label) => f switch
        {
            LabelVisualFields.LabelName => label.LabelName,
            LabelVisualFields.Country => label.Country,
            LabelVisualFields.FormedBornYear => label.Formed.ToString(),
            LabelVisualFields.DisabandedDiedYear => label.Disbanded.ToString(),
            LabelVisualFields.LabelUrl => label.LabelUrl,
            LabelVisualFields.ContactInfo => label.ContactInfo,
            LabelVisualFields.ParentLabel => label.ParentLabel,
            _ => string.Empty
        };

        /// <summary>
        /// Returns the caption for a field, for example DisabandedDiedYear gives "Disbanded";
        /// fields without a case give an empty caption.
        /// </summary>
        public static string VisualFieldToString(LabelVisualFields f) => f switch
        {
            LabelVisualFields.LabelName => "Label",
            LabelVisualFields.ContactInfo => "Contact",
            LabelVisualFields.Country => "Country",
            LabelVisualFields.FormedBornYear => "Formed",
            LabelVisualFields.DisabandedDiedYear => "Disbanded",
            LabelVisualFields.LabelUrl => "Website",
            LabelVisualFields.ParentLabel => "Parent label",
            _ => string.Empty
        };
    }

    public class LabelViewTemplate
    {
        public LabelViewGroupingFields Grouping { get; set; }
        public bool DescendingGrouping { get; set; }
        public LabelViewSortFields SortField1 { get; set; }
        public bool DescendingSort1 { get; set; }
        public LabelViewSortFields SortField2 { get; set; }
        public bool DescendingSort2 { get; set; }
        public LabelViewSortFields SortField3 { get; set; }
        public bool DescendingSort3 { get; set; }
        public AlbumViewSortFields DetailSortField1 { get; set; }
        public bool DetailDescendingSort1 { get; set; }
        public AlbumViewSortFields DetailSortField2 { get; set; }
        public bool DetailDescendingSort2 { get; set; }
        public AlbumViewSortFields DetailSortField3 { get; set; }
        public bool DetailDescendingSort3 { get; set; }
        public LabelVisualFields VisualField1 { get; set; }
        public LabelVisualFields VisualField2 { get; set; }
        public LabelVisualFields VisualField3 { get; set; }
        public LabelVisualFields VisualField4 { get; set; }
        public LabelVisualFields VisualField5 { get; set; }
        public LabelVisualFields VisualField6 { get; set; }
        public LabelVisualFields VisualField7 { get; set; }
    }
}
