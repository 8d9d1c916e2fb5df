/*
 * Read-only view of rename state: the selected template, the executing flag, the status text, and
 * the rename mode as both an enum and a string.
 */
using Helium.App.Features.TagToFilename.Models;

namespace Helium.App.Features.TagToFilename.Interfaces;

public interface ITagToFilenameViewModel
{
    TagToFilenameTemplate SelectedTemplate { get; }
    bool IsExecuting { get; }
    string CurrentStatus { get; }
    RenameMode RenameMode { get; }
    string RenameModeString { get; }
}
