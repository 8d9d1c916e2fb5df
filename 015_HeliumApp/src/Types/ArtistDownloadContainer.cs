using System;
using System.Collections.Generic;
using System.IO;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Types;

/// <summary>
/// One artist of the artist picture download window and the artist picture manager: the artist,
/// the picture it has now (ActivePictureFile), the pictures found for it (Results, SelectedIndex
/// the one chosen) and the state of its download.
/// </summary>
public class ArtistDownloadContainer : PictureDownloadContainer
{
    public HeliumArtist Artist { get; set; }

    /// <summary>
    /// Deletes the downloaded pictures still on disk when the window closes.
    /// </summary>
    public void DeleteTempFiles()
    {
        foreach (var file in Results ?? [])
        {
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning($"Could not delete downloaded picture {file}: {ex.Message}");
            }
        }
    }
}
