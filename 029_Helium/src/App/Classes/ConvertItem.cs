/*
 * Holds one queued job: source, temp and destination paths, a detail id, gain flags, and the CD
 * drive and track for rips. Each instance draws a Guid when it is created, so Id3V2Filename and
 * Id3V1Filename give per-item paths in the application temp folder that stay the same for the
 * object's lifetime.
 */
using System;
using System.IO;
using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces;

namespace Helium.App.Classes
{
    public class ConvertItem
    {
        private readonly IApplicationPaths _applicationPaths;
        /// <summary>
        /// Drawn once per instance; both tag path properties are built on it, so repeated reads
        /// return the same path.
        /// </summary>
        readonly Guid Guid = Guid.NewGuid();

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
        public int CdDrive { get; set; }
        public int CdTrack { get; set; }

        public string Id3V2Filename
        {
            get
            {
                // Only the suffix differs, so the ID3v2 and ID3v1 files for one item never share a
                // name.
                var s = string.Format($"{Guid}.id32");
                return Path.Combine(_applicationPaths.TempPath, s);
            }
        }

        public string Id3V1Filename
        {
            get
            {
                var s = string.Format($"{Guid}.id31");
                return Path.Combine(_applicationPaths.TempPath, s);
            }            
        }
    }
}
