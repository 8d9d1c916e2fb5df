using System;
using Helium.App.Models;

namespace HeliumNet.App.Shaders;
/// <summary>
/// A static object to inform the used vis-window the active shader-filename.
/// This is ugly, but it's easy.
/// </summary>
public static class ShaderState
{
    private static string? activeSingleShader { get; set; }
    /// <summary>
    /// Gets the filename of the active shader to use
    /// </summary>
    public static string? ActiveSingleShader
    {
        get { return activeSingleShader; }
    }
    /// <summary>
    /// Gets or sets the Vis-Mode for direct-set.
    /// </summary>
    public static VisModes VisMode { get; set; } = VisModes.Single;
    
    /// <summary>
    /// Changes the vis-mode to a single shader-item
    /// </summary>
    /// <param name="filename">Filename of the (json) shader-file</param>
    public static void SetSingle(string filename)
    {
        // SetCycle and SetSlide leave this filename as it is, so it still holds the last single
        // shader.
        activeSingleShader = filename;
        VisMode = VisModes.Single;
    }
    
    /// <summary>
    /// Changes the vis-mode to a cycle-shader-item
    /// </summary>
    public static void SetCycle()
    {
        VisMode = VisModes.Cycle;
    }

    /// <summary>
    /// Changes the vis-mode to a shader-slide-item
    /// </summary>
    /// <param name="filename">Filename of the (json) slide-file</param>
    public static void SetSlide(string filename)
    {
        // Populate runs before the mode switches. If it throws, VisMode keeps its previous value.
        ShaderCyclerSlide.Populate(filename);
        ShaderState.VisMode = VisModes.Slide;
    }
}
