/*
 * Contract for adding files to the database: properties supply root folders, files, found
 * pictures, cancellation and progress, and AddFilesToDatabase reports each path through a callback
 * and the added count through its out parameter.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.Business.Interfaces;

public interface IAddToDbBusiness
{
    bool AddFilesToDatabase(Action<string> pathChangedAction, out int numberOfFilesAdded);

    ICancellation Cancellation { get; set; }

    Abstractions.Interfaces.IProgressUpdater ProgressUpdater { get; set; }

    IEnumerable<string> RootFoldersToAdd { get; set; }
    IEnumerable<string> FilesToAdd { get; set; }
    IEnumerable<string> FoundPictures { get; set; }

    bool OkAdd { get; }

    Task CancelAddAsync();

    string ErrorLogFilename { get; }
}
