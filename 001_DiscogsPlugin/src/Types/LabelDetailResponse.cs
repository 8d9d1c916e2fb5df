/*
 * Holds one label as returned for /labels/{id}: its text fields, links, parent label, sublabels
 * and images, all settable so a deserialiser can fill them.
 */
namespace DiscogsPlugin.Types
{
    /// <summary>
    /// A label document (/labels/{id}).
    /// </summary>
    public class LabelDetailResponse
    {
        public string name { get; set; }
        public string profile { get; set; }
        public string contact_info { get; set; }
        public string[] urls { get; set; }
        public Parent_Label parent_label { get; set; }
        public Sublabel[] sublabels { get; set; }
        public Image[] images { get; set; }
    }
}
