/*
 * Provides the label counterpart of the artist helpers: a rendering kind, the display text from a
 * HeliumLabel and a caption for each label display field. Each method is a standalone switch with
 * no shared state. Any value without a case falls to Text or an empty string.
 */
using Helium.Models.Helpers;
using Helium.App.Models.Types;

namespace Helium.Models
{
    public static class LabelViewTemplateHelpers
    {
        /// <summary>
        /// Only the website is a Url, ParentLabel is a link to another label, and both year fields
        /// are year links; the rest are Text.
        /// </summary>
        public static LabelTemplateFieldTypes GetFieldType(LabelVisualFields f)
        {
            switch (f)
            {
                case LabelVisualFields.LabelName: return LabelTemplateFieldTypes.Text;
                case LabelVisualFields.Country: return LabelTemplateFieldTypes.Text;
                case LabelVisualFields.LabelUrl: return LabelTemplateFieldTypes.Url;
                case LabelVisualFields.ContactInfo: return LabelTemplateFieldTypes.Text;
                case LabelVisualFields.ParentLabel: return LabelTemplateFieldTypes.LabelLink;
                case LabelVisualFields.FormedBornYear: return LabelTemplateFieldTypes.YearLink;
                case LabelVisualFields.DisabandedDiedYear: return LabelTemplateFieldTypes.YearLink;
                default: return LabelTemplateFieldTypes.Text;
            }
        }

        public static string ContentByField(LabelVisualFields f, HeliumLabel label)
        {
            switch (f)
            {
                case LabelVisualFields.LabelName: return label.LabelName;
                case LabelVisualFields.Country: return label.Country;
                // The years are converted with ToString and no check for an unset value, so
                // whatever Formed and Disbanded hold is printed.
                case LabelVisualFields.FormedBornYear: return label.Formed.ToString();
                case LabelVisualFields.DisabandedDiedYear: return label.Disbanded.ToString();
                case LabelVisualFields.LabelUrl: return label.LabelUrl;
                case LabelVisualFields.ContactInfo: return label.ContactInfo;
                case LabelVisualFields.ParentLabel: return label.ParentLabel;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Captions are fixed here: unlike the artist version, the year fields always read "Formed"
        /// and "Disbanded" for every label.
        /// </summary>
        public static string VisualFieldToString(LabelVisualFields f, HeliumLabel label)
        {
            switch (f)
            {
                case LabelVisualFields.LabelName: return "Label";
                case LabelVisualFields.ContactInfo: return "Contact";
                case LabelVisualFields.Country: return "Country";
                case LabelVisualFields.FormedBornYear: return "Formed";
                case LabelVisualFields.DisabandedDiedYear: return "Disbanded";
                case LabelVisualFields.LabelUrl: return "Website";
                case LabelVisualFields.ParentLabel: return "Parent label";
                default: return string.Empty;
            }
        }
    }
}
