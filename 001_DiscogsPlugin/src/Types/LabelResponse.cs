/*
 * Holds one page of label results plus the parent and sub-label shapes. The lower-case snake_case
 * property names match their JSON keys directly, without attributes.
 */
namespace DiscogsPlugin.Types
{
    public class LabelResponse {
        public Pagination pagination { get; set; }
        public LabelResult[] results { get; set; }
    }

    public class Parent_Label
    {
        public int id { get; set; }
        public string name { get; set; }
        public string resource_url { get; set; }
    }

    public class Sublabel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string resource_url { get; set; }
    }

}
