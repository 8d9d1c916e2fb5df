/*
 * Carries a record label's profile: contact, parent label, web page, image, years, code, country
 * and sublabels. Label plug-ins take it as a query and return it filled.
 */
using System.Collections.Generic;

namespace BrateRix.Abstractions.Entities
{
    public class PluginLabelInformation
    {
        public string Name { get; set; }
        public string ContactInfo { get; set; }
        public string ParentLabel { get; set; }
        public string WebPage { get; set; }
        public string Profile { get; set; }
        public string ImageName { get; set; }
        public int Formed { get; set; }
        public int Disbanded { get; set; }
        public string LabelCode { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// The empty constructor does not create this list, so it stays null until assigned.
        /// </summary>
        public List<string> Sublabels { get; set; }
        public string DiscogsUrl { get; set; }
        public int Id { get; set; }

        public PluginLabelInformation()
        { }
    }
}
