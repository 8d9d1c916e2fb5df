/*
 * Contract for adding root folders, files and pictures to the database under one volume id, with
 * hooks for cancellation, progress and path changes, and error reporting afterwards.
 */
using Helium.Abstractions.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IAddToDb
    {
        Task<AddToDatabaseResult> AddFilesToDatabase(IEnumerable<string> rootFolders, IEnumerable<string> files, IEnumerable<string> pictures, int volumeId);
        void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater, System.Action<string> pathChangedAction);
        void CancelAdd();
        bool AnyErrors { get; }
        string ErrorLogFilename { get; }
    }


}
