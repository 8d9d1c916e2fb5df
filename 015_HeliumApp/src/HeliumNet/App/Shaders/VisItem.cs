/*
 * Shape of a shader JSON file. AvailableShaders keeps only files whose Id equals
 * ShaderHelper.VisItemId.
 */
using System.Text.Json.Serialization;

namespace HeliumNet.App.Shaders;

public class VisItem
{
    // Matches HeliumGlobal.ShaderPicker datatype
    public string? Id { get; set; }
    public string? Title { get; set; }
    public string? ShaderFile { get; set; }

    public string? FinalShaderFile { get; set; }
    public string?[] AttachedTextures { get; set; }
    public bool SkipPostProcessor { get; set; }
}
