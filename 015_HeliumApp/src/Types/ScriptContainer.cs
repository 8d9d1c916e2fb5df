/*
 * Describes a script file or directory by its full path, an optional display name and metadata.
 */
using NeonScripting.Models;

namespace Helium.App.Types;

public class ScriptContainer
{
    public bool IsDirectory { get; set; }

    public string? DisplayName { get; set; }

    public NeonScriptMetadata? NeonScriptMetadata { get; set; }

    public string FullPath { get; set; }
}
