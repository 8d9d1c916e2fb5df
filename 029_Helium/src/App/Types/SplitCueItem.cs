/*
 * Describes one segment with a start offset, an end offset and a file name, and gives paths for
 * its temporary files in the application's temp folder. Every temp path is built from one GUID
 * drawn per instance, so the audio file and the two tag files of an item share a base name.
 * TempFilename stays empty until SetTempFilename is called.
 */
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.Core.Utils;

namespace Helium.App.Types
{
    public class SplitCueItem
    {
        private readonly IApplicationPaths _applicationPaths;
        /// <summary>
        /// Drawn once per instance, so repeated reads of the paths below return the same names.
        /// </summary>
        private readonly System.Guid Guid = System.Guid.NewGuid();

        private string tempFilename = string.Empty;

        public SplitCueItem(IApplicationPaths applicationPaths)
        {
            _applicationPaths = applicationPaths;
        }

        public double StartOffset { get; set; }
        public double EndOffset { get; set; }
        public string Filename { get; set; }

        public string TempFilename => tempFilename;

        /// <summary>
        /// The extension comes from ConvertHelpers.FileExt for the given mode; calling again with
        /// another mode replaces the stored path.
        /// </summary>
        public void SetTempFilename(ConversionModes cm)
        {
            string gname = $"{Guid}";
            string fn = $"{gname}{ConvertHelpers.FileExt(cm)}";
            tempFilename = Path.Combine(_applicationPaths.TempPath, fn);
        }

        /// <summary>
        /// Rebuilt on every read and needs no setup call, unlike TempFilename.
        /// </summary>
        public string Id3V2Filename
        {
            get
            {
                string jpgName = $"{Guid}.id32";
                return Path.Combine(_applicationPaths.TempPath, jpgName);
            }
        }

        public string Id3V1Filename
        {
            get
            {
                string jpgName = $"{Guid}.id31";
                return Path.Combine(_applicationPaths.TempPath, jpgName);
            }
        }
    }
}
