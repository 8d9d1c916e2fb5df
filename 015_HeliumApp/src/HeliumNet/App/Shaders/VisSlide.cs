/*
 * Shape of a slide: shader entries with per-shader times, a cycle time and a description.
 */
namespace HeliumNet.App.Shaders;

public class VisSlide
{
    // Matches HeliumGlobal.ShaderPicker.ItemSlide
    public string Id { get; set; }
    public string[] Shaders { get; set; }
    public int[] ShaderTimes { get; set; }
    public int CycleTime { get; set; }
    public string Description { get; set; }
}
