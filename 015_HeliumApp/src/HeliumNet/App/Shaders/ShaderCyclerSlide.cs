using System.Text.Json;

namespace HeliumNet.App.Shaders;

/// <summary>
/// Holds the slide of the slide vis-mode (a VisSlide file: its shader files, each with its own time) and the active
/// shader in it; the vis-window's timer cycles through it.
/// </summary>
public static class ShaderCyclerSlide
{
    private static int activeShaderIndex;

    /// <summary>
    /// The loaded slide; null until Populate ran.
    /// </summary>
    public static VisSlide ActiveSlide { get; private set; }

    /// <summary>
    /// The file of the active shader, or null when the slide holds none.
    /// </summary>
    public static string ActiveShader =>
        ActiveSlide?.Shaders != null && activeShaderIndex >= 0 && activeShaderIndex < ActiveSlide.Shaders.Length
            ? ActiveSlide.Shaders[activeShaderIndex]
            : null;

    /// <summary>
    /// Seconds the active shader is shown: its own time when the slide gives one, else the slide's cycle time.
    /// </summary>
    public static int ActiveShaderTime =>
        ActiveSlide?.ShaderTimes != null && activeShaderIndex >= 0 && activeShaderIndex < ActiveSlide.ShaderTimes.Length && ActiveSlide.ShaderTimes[activeShaderIndex] > 0
            ? ActiveSlide.ShaderTimes[activeShaderIndex]
            : ActiveSlide?.CycleTime ?? 0;

    /// <summary>
    /// Loads the slide file; the first Cycle then makes its first shader active.
    /// </summary>
    public static void Populate(string filename)
    {
        ActiveSlide = JsonSerializer.Deserialize<VisSlide>(File.ReadAllText(filename));
        activeShaderIndex = -1;
    }

    /// <summary>
    /// Moves to the next shader of the slide, wrapping to the first after the last.
    /// </summary>
    public static void Cycle()
    {
        activeShaderIndex++;
        if (ActiveSlide?.Shaders == null || activeShaderIndex >= ActiveSlide.Shaders.Length)
        {
            activeShaderIndex = 0;
        }
    }
}
