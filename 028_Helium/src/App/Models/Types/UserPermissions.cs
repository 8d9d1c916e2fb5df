/*
 * Holds one on/off flag per guarded action a user may take. Every bool starts false, so a newly
 * created instance grants nothing.
 */
namespace Helium.App.Models.Types
{
    public class UserPermissions
    {
        public bool CanManageUsers { get; set; }
        public bool CanEditTags { get; set; }
        public bool CanMoveRenameAndDelete { get; set; }
        public bool CanEditPictures { get; set; }
        public bool CanAddUpdateLibrary { get; set; }
        public bool CanBackupRestore { get; set; }
        public bool CanAnalyseConvert { get; set; }
        public bool CanRunScripts { get; set; }
    }
}
