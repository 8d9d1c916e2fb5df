namespace ZalreLia.Interfaces
{
    /// <summary>
    ///     Implements a custom database field mapper
    /// </summary>
    public interface ICustomFieldMapper
    {
        /// <summary>
        ///  Mapped Custom Field 1
        /// </summary>
        string CustomFieldMap1 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 2
        /// </summary>
        string CustomFieldMap2 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 3
        /// </summary>
        string CustomFieldMap3 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 4
        /// </summary>
        string CustomFieldMap4 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 5
        /// </summary>
        string CustomFieldMap5 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 6
        /// </summary>
        string CustomFieldMap6 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 7
        /// </summary>
        string CustomFieldMap7 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 8
        /// </summary>
        string CustomFieldMap8 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 9
        /// </summary>
        string CustomFieldMap9 { get; set; }

        /// <summary>
        ///  Mapped Custom Field 10
        /// </summary>
        string CustomFieldMap10 { get; set; }
    }
}
