namespace Helium.App.Models.Types
{
    /// <summary>
    /// A saved template (tblTemplates): its kind and its data.
    /// </summary>
    public class HeliumTemplate
    {
        public int TemplateId { get; set; }
        public string TemplateType { get; set; }
        public string Description { get; set; }
        public string TemplateData { get; set; }
    }
}
