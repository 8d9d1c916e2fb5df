/*
 * Adds files and pictures under given root folders to one volume, reporting an error flag and log
 * file name. Cancellation, progress and a path-change callback are bound separately, not passed
 * with each add.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

public interface IAddToDb
{
    Task<AddToDatabaseResult> AddFilesToDatabase(IEnumerable<string> rootFolders, IEnumerable<string> files, IEnumerable<string> pictures, int volumeId);
    void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater, System.Action<string> pathChangedAction);
    Task CancelAddAsync();

    bool AnyErrors { get; }

    string ErrorLogFilename { get; }
}
