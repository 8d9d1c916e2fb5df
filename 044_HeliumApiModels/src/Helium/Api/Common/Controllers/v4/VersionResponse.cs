/*
 * Carries a version as separate major, minor and build numbers plus a display string and a product
 * name.
 */
namespace Helium.Api.Common.Controllers.v4
{
    public class VersionResponse
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public string ValueString { get; set; }
        public string Product { get; set; }
    }
}
