/*
 * Declares ten independent string slots, numbered one to ten, that name custom fields for a
 * mapping; each can be read and replaced on its own, and nothing here ties one slot to another or
 * limits their values.
 */
namespace ZalreLia.Abstractions.Interfaces
{
    /// <summary>
    /// With no indexer or collection, code that walks all slots must name each of the ten
    /// properties in turn, and adding an eleventh means a new property in every implementation.
    /// </summary>
    public interface ICustomFieldMapper
    {
        /// <summary>
        ///     Contains the first custom CUSTOM field.
        /// </summary>
        string CustomFieldMap1 { get; set; }

        /// <summary>
        ///     Contains the second custom CUSTOM field.
        /// </summary>
        string CustomFieldMap2 { get; set; }

        /// <summary>
        ///     Contains the third custom CUSTOM field.
        /// </summary>
        string CustomFieldMap3 { get; set; }

        /// <summary>
        ///     Contains the fourth custom CUSTOM field.
        /// </summary>
        string CustomFieldMap4 { get; set; }

        /// <summary>
        ///     Contains the fifth custom CUSTOM field.
        /// </summary>
        string CustomFieldMap5 { get; set; }

        /// <summary>
        ///     Contains the sixth custom CUSTOM field.
        /// </summary>
        string CustomFieldMap6 { get; set; }

        /// <summary>
        ///     Contains the seventh custom CUSTOM field.
        /// </summary>
        string CustomFieldMap7 { get; set; }

        /// <summary>
        ///     Contains the eighth custom CUSTOM field.
        /// </summary>
        string CustomFieldMap8 { get; set; }

        /// <summary>
        ///     Contains the ninth custom CUSTOM field.
        /// </summary>
        string CustomFieldMap9 { get; set; }

        /// <summary>
        ///     Contains the tenth custom CUSTOM field.
        /// </summary>
        string CustomFieldMap10 { get; set; }
    }
}
