using System;
using System.Linq;

namespace HeliumNet.App.Shaders;

/// <summary>
/// Object holds the active shader for the vis-cycling features.
/// </summary>
public static class ShaderCycler
{
    private static int activeShaderIndex = 0;
    /// <summary>
    /// Gets the index of the active shader (0-n).
    /// </summary>
    public static int ActiveShaderIndex
    {
        get { return activeShaderIndex; }
    }

    /// <summary>
    /// Wraps to 0 after the last shader. With an empty list the index stays 0, so check Count
    /// before indexing Shaders.
    /// </summary>
    public static void Cycle()
    {
        activeShaderIndex++;
        if (activeShaderIndex >= AvailableShaders.Shaders.Count)
        {
            activeShaderIndex = 0;
        }
    }
}
