/*
 * Reads tblVolumes one level at a time, names sorted. Roots need IS NULL, since parent_id =
 * @volumeid never matches NULL.
 */
namespace Helium.Api.Dal.Core.sql
{
    public static class VolumeDataAccessSql
    {
        public static string GetRootVolumes()
        {
            return "SELECT collection_id, name FROM tblVolumes WHERE parent_id IS NULL ORDER BY name";
        }

        public static string GetVolumesInVolume()
        {
            return "SELECT collection_id, name FROM tblVolumes WHERE parent_id = @volumeid ORDER BY name";
        }
    }
}
