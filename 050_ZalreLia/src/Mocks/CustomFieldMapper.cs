/*
 * Holds ten settable string properties numbered 1 to 10 to meet the mapper interface. It has no
 * logic, so each property returns whatever was last assigned, or null before any assignment.
 */
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.Mocks
{
    public class CustomFieldMapper : ICustomFieldMapper
    {
        public string CustomFieldMap1 { get; set; }
        public string CustomFieldMap2 { get; set; }
        public string CustomFieldMap3 { get; set; }
        public string CustomFieldMap4 { get; set; }
        public string CustomFieldMap5 { get; set; }
        public string CustomFieldMap6 { get; set; }
        public string CustomFieldMap7 { get; set; }
        public string CustomFieldMap8 { get; set; }
        public string CustomFieldMap9 { get; set; }
        public string CustomFieldMap10 { get; set; }

    }
}
