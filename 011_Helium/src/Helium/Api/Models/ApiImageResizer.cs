/*
 * Supplies the IImageResizer contract for the API layer. All three operations throw
 * NotImplementedException as soon as they are called: Resize with a single maximum width, and
 * ResizeImage and ResizeImageCropped with a target width, height and fallback image path. None of
 * them reads its arguments or touches the source, destination or fallback files. A caller handed
 * this resizer therefore gets the exception instead of a written output file, and has to catch it
 * or use another IImageResizer when images must be scaled.
 */
using System;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Models
{
    /// <summary>
    /// Class ApiImageResizer.
    /// </summary>
    /// <seealso cref="Helium.Abstractions.Interfaces.IImageResizer" />
    public class ApiImageResizer : IImageResizer
    {
        /// <summary>
        /// Resizes the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="maxWidth">Width of the maximum.</param>
        /// <exception cref="NotImplementedException"></exception>
        public void Resize(string source, string destination, int maxWidth)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Resizes the image cropped.
        /// </summary>
        /// <param name="inputPath">The input path.</param>
        /// <param name="outputPath">The output path.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="fallbackImage">The fallback image.</param>
        /// <exception cref="NotImplementedException"></exception>
        public void ResizeImageCropped(string inputPath, string outputPath, int width, int height, string fallbackImage)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Resizes the image.
        /// </summary>
        /// <param name="inputPath">The input path.</param>
        /// <param name="outputPath">The output path.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="fallbackImage">The fallback image.</param>
        /// <exception cref="NotImplementedException"></exception>
        public void ResizeImage(string inputPath, string outputPath, int width, int height, string fallbackImage)
        {
            throw new NotImplementedException();
        }
    }
}
