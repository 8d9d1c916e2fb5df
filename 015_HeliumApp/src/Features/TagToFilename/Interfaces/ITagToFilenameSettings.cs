/*
 * Settings contract for tag-to-filename renaming: rename templates and mode, plus file-settings
 * awareness.
 */
using System.Collections.Generic;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;

namespace Helium.App.Features.TagToFilename.Interfaces
{
    public interface ITagToFilenameSettings: IFileSettingsAware
    {
        IList<string> Templates { get; set; }
        RenameMode RenameMode { get; set; }
    }
}
