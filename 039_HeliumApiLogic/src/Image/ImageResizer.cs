/*
 * Scales an image with ImageSharp to fit within a square box and writes it out, creating the
 * destination folder first when it is absent.
 */
using System.IO;
using Helium.Abstractions.Interfaces;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace Helium.Api.Logic.Image;

public class ImageResizer : IImageResizer
{
    public void ResizeImage(string inputPath, string outputPath, int width, int height, string fallbackImage, bool crop)
    {
        Resize(inputPath, outputPath, width);
    }

    public void Resize(string source, string destination, int maxWidth)
    {
        var folder = Path.GetDirectoryName(destination);
        if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        using var img = SixLabors.ImageSharp.Image.Load(source);
        // ResizeMode.Max keeps the aspect ratio inside maxWidth by maxWidth, so a 2000x1000 image
        // with maxWidth 500 becomes 500x250.
        img.Mutate(x => x.Resize(new ResizeOptions {
            Size = new Size(maxWidth, maxWidth),
            Mode = ResizeMode.Max
        }));

        // Save picks the encoder from the destination file extension.
        img.Save(destination);
    }
}
