namespace Helium.App.Models.Types
{
    /// <summary>
    /// A collection or one of its volumes (tblVolumes): a collection has ParentId -1, a volume the
    /// id of its collection; Path is the volume's folder.
    /// </summary>
    public class HeliumVolume
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
        public string Path { get; set; }
    }
}
