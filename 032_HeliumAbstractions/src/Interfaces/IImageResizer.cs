namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// Writes a resized copy of a picture, used for the thumbnail cache.
    /// </summary>
    public interface IImageResizer
    {
        void ResizeImage(string inputPath, string outputPath, int width, int height, string fallbackImage, bool crop);
    }
}
