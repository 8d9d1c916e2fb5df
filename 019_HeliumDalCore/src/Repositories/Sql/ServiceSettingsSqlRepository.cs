/*
 * Stores per-user service credentials and options in tblServices. InsertService adds a row,
 * GetNewId reads its Services_id back by service and user, and UpdateService and ClearService then
 * act on that id.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class ServiceSettingsSqlRepository
    {
        public static string GetServiceById()
        {
            // Filters by @userid rather than by a service id, so it returns all of that user's
            // service rows.
            return "SELECT Services_id, Service_id, UserLogin, UserPassword, UserEmail, InUse, ExtraOption, User_Id, ServiceOptions FROM tblServices WHERE User_Id=@userid";
        }

        public static string InsertService()
        {
            return "INSERT INTO tblServices (Service_id, UserLogin, UserPassword, UserEmail, InUse, ExtraOption, User_Id, ServiceOptions) VALUES (@serviceid, @login, @password, @email, @inuse, @extraoption, @userid, @options)";
        }

        public static string GetNewId()
        {
            // Returns several ids if a user has more than one row for the same Service_id.
            return "SELECT Services_id FROM tblServices WHERE Service_id=@serviceid AND User_id=@userid";
        }

        public static string UpdateService()
        {
            return "UPDATE tblServices SET UserLogin=@login, UserPassword=@password, UserEmail=@email, InUse=@inuse, ExtraOption=@extraoption, ServiceOptions=@options WHERE Services_id=@serviceid";
        }

        public static string ClearService()
        {
            return "DELETE FROM tblServices WHERE Services_id=@serviceid";
        }
    }
}
