using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Helium.App.Helpers;

/// <summary>
/// Clipboard pictures for the picture editor's Paste button.
/// </summary>
public static class ClipboardHelper
{
    /// <summary>
    /// Saves the clipboard's picture as a PNG in the temp folder and returns its path; empty when the clipboard holds no picture.
    /// </summary>
    public static string ClipboardImageToFile()
    {
        if (!Clipboard.ContainsImage())
        {
            return string.Empty;
        }

        var image = Clipboard.GetImage();
        if (image == null)
        {
            return string.Empty;
        }

        var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(image));
        using (var stream = File.Create(fileName))
        {
            encoder.Save(stream);
        }

        return fileName;
    }
}
