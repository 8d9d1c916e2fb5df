/*
 * Supplies two SQL texts that read either the Name or the Definition of one smart playlist row in
 * tblSmps, both keyed by the @id parameter.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class AddFromSmartPlaylistSqlRepository
    {
        public static string GetSmartPlaylistById()
        {
            return $"SELECT Name FROM tblSmps WHERE smp_id=@id";
        }

        public static string GetSmartPlaylistDefinitionById()
        {
            return $"SELECT Definition FROM tblSmps WHERE smp_id=@id";
        }
    }
}
