/*
 * Describes a shader file or directory by its full path, an optional display name and a VisItem.
 */
using HeliumNet.App.Shaders;

namespace Helium.App.Types;

public class ShaderContainer
{
    public bool IsDirectory { get; set; }

    public string? DisplayName { get; set; }

    public VisItem? Metadata { get; set; }

    public string FullPath { get; set; }
}
