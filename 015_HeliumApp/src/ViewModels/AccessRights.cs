/*
 * Plain data holder pairing a permission name and numeric id with an access flag.
 */
namespace Helium.App.ViewModels
{
    public class AccessRights
    {
        public bool HasAccess { get; set; }
        public string Permission { get; set; }
        public int Id { get; set; }
    }
}
