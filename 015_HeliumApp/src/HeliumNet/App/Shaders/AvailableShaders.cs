/*
 * Scans the shaders folder for JSON files and keeps only those that deserialize to a VisItem whose
 * Id equals ShaderHelper.VisItemId. Refresh builds fresh lists and then replaces both properties,
 * so Shaders and Filenames stay index-aligned: Shaders[i] was read from Filenames[i].
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using HeliumNet.App.Shaders;

namespace HeliumNet.App.Shaders;

public static class AvailableShaders
{
    /// <summary>
    /// A list containing all shaders that is found in the shaders folder.
    /// </summary>
    public static List<VisItem> Shaders { get; set; } = new List<VisItem>();
    public static void Refresh()
    {
        List<string> names = new List<string>();
        List<VisItem> shaders = new List<VisItem>();
        // If the folder is missing, both lists are replaced with empty ones rather than keeping
        // earlier results.
        if (!Path.Exists(TalrofenHelpers.AppShadersFolder))
        {
            Shaders = shaders;
            Filenames = names;
            ServiceLocator.Instance.Log.Warning("Shaders folder not found: " + TalrofenHelpers.AppShadersFolder);
            return;
        }

        foreach (string filename in Directory.GetFiles(TalrofenHelpers.AppShadersFolder, "*.json"))
        {
            // Any file that fails to read or parse is skipped without logging.
            try
            {
                VisItem? thisShader = JsonSerializer.Deserialize<VisItem>(File.ReadAllText(filename));
                if (thisShader.Id == ShaderHelper.VisItemId)
                {
                    names.Add(filename);
                    shaders.Add(thisShader);
                }
            }
            catch
            {
            }
        }
        Shaders = shaders;
        Filenames = names;
    }

    /// <summary>
    /// Gets or sets the list with the filenames of found shader (json-)items.
    /// </summary>
    public static List<string> Filenames { get; set; } = new List<string>();
}
