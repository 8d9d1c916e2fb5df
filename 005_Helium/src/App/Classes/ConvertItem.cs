/*
 * Holds one conversion job: source, temp and destination names, gain choices, and the CD drive and
 * track used for ripping. A GUID fixed when the item is built gives it stable temp paths for
 * Id3V2Filename and Id3V1Filename, which share that GUID and differ only in extension.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Types;

namespace Helium.App.Classes
{
    public class ConvertItem
    {
        private readonly IApplicationPaths _applicationPaths;
        /// <summary>
        /// Created once per item, so repeated reads of the two paths return the same names, while
        /// each item draws its own GUID.
        /// </summary>
        private readonly Guid Guid = Guid.NewGuid();

        public ConvertItem(IApplicationPaths applicationPaths)
        {
            _applicationPaths = applicationPaths;
        }
        public string Sourcefile { get; set; }
        public string TempFilename { get; set; }
        public string DestinationFilename { get; set; }
        public int DetailId { get; set; }
        public bool ApplyGain { get; set; }
        public bool TrackGain { get; set; }
        /// <summary>
        /// Rebuilt on each read from the current TempPath, so a changed temp folder changes the
        /// returned path.
        /// </summary>
        public string Id3V2Filename
        {
            get
            {
                var filename = $"{Guid}.id32";
                return Path.Combine(_applicationPaths.TempPath, filename);
            }
        }
        public string Id3V1Filename
        {
            get
            {
                var filename = $"{Guid}.id31";
                return Path.Combine(_applicationPaths.TempPath, filename);
            }
        }
        public int CdDrive { get; set; }
        public int CdTrack { get; set; }
        
    }
}
