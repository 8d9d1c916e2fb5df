/*
 * Describes one segment of a split, with its start and end offsets and output name, and builds
 * temp-file paths under the application temp folder that all share one per-instance GUID stem.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using System;
using System.IO;

namespace Helium.App.Types
{
    public class SplitCueItem
    {
        private readonly IApplicationPaths _applicationPaths;
        /// <summary>
        /// Created once per item, so TempFilename, Id3V2Filename and Id3V1Filename share this stem
        /// and differ from other items' paths.
        /// </summary>
        private readonly Guid Guid = Guid.NewGuid();
        private string tempFilename = string.Empty;

        public SplitCueItem(IApplicationPaths applicationPaths)
        {
            _applicationPaths = applicationPaths;
        }

        public double StartOffset { get; set; }
        public double EndOffset { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// Stays empty until SetTempFilename runs.
        /// </summary>
        public string TempFilename => tempFilename;

        public void SetTempFilename(ConversionModes cm)
        {
            var file = $"{Guid}{Classes.ConvertHelpers.FileExt(cm)}";
            tempFilename = Path.Combine(_applicationPaths.TempPath, file);
        }

        /// <summary>
        /// Rebuilt on each read from the current TempPath.
        /// </summary>
        public string Id3V2Filename
        {
            get
            {
                var file = $"{Guid}.id32";
                return Path.Combine(_applicationPaths.TempPath, file);
            }
        }

        public string Id3V1Filename
        {
            get
            {
                var file = $"{Guid}.id31";
                return Path.Combine(_applicationPaths.TempPath, file);
            }
        }
    }
}
