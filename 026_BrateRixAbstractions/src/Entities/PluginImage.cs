using System;

namespace BrateRix.Abstractions.Entities
{
    /// <summary>
    /// Image record exchanged with plugins; the size fields default to zero until set.
    /// </summary>
    public class PluginImage
    {
        /// <summary>
        /// Gets the filename of the image.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Gets the image width.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets the image height.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets the full path and filename to the last found image.
        /// </summary>
        public string? FoundByPlugin { get; set; }

        /// <summary>
        /// Gets the image size string in format ("{Width}*{Height}").
        /// </summary>
        public string SizeString { get => string.Format("{0}*{1}", Width, Height); }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets the image uri.
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null unless a plugin assigns it.
        /// </summary>
        public string LargeUrl { get; set; }
    }
}
