using System.IO;
using Helium.App.Models;
using Helium.App.Models.Helpers;

namespace HeliumNet.App.Shaders;
public static class ShaderHelper
{
    /// <summary>
    /// Contains the visual item runtime system ID, to identify and detect usage and multiple instances.
    /// </summary>
    public static string VisItemId { get; } = "VisItem";
    /// <summary>
    /// Contains the shader slide runtime system ID, to identify and detect usage and multiple instances.
    /// </summary>
    public static string SlideItemId { get; } = "SlideItem";

    /// <summary>
    /// Core shaders live in the "core" subfolder. The path is rebuilt on each read, so it follows
    /// AppShadersFolder.
    /// </summary>
    public static string DefaultVertShader
    {
        get { return Path.Combine(TalrofenHelpers.AppShadersFolder, "core/shader.vert"); }
    }

    public static string DefaultPostProcessorShader
    {
        get { return Path.Combine(TalrofenHelpers.AppShadersFolder, "core/postprocessor.frag"); }
    }

    public static string DefaultFinalShader
    {
        get { return Path.Combine(TalrofenHelpers.AppShadersFolder, "core/final.frag"); }
    }


    /// <summary>
    /// Relative names resolve against the shaders folder. An absolute filename comes back
    /// unchanged, because Path.Combine drops the earlier parts.
    /// </summary>
    public static string ExpandFilename(string filename)
    {
        return Path.Combine(TalrofenHelpers.AppShadersFolder, filename);
    }

    /// <summary>
    /// Render quality factor. The settings dialog keeps it between 0.1 and 1.
    /// </summary>
    public static float Scale
    {
        get
        {
            return HeliumGlobal.Instance.ShaderScale;
        }
    }
}
