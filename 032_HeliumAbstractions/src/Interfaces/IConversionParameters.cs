/*
 * Options for one conversion job: the conversion mode, a temp name, forced MP3 mode, CD retry and
 * rip speed, and total and current step counts.
 */
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
    public interface IConversionParameters
    {
        ConversionModes ConversionMode { get; set; }

        string StrictTempName { get; set; }

        bool ForcedMp3Mode { get; set; }

        int TotalSteps { get; set; }

        int CurrentStep { get; set; }

        bool CdRetry { get; set; }

        int CdRipSpeed { get; set; }
    }
}
