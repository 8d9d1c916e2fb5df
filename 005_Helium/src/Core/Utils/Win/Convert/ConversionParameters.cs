/*
 * Holds the settings and progress counters of one conversion job as plain settable properties, and
 * derives the latest split start time from the split list on every read.
 */
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.Core.Utils.Win.Convert;

/// <summary>
/// Параметры задачи конвертации. Реализует <see cref="IConversionParameters"/>.
/// </summary>
public class ConversionParameters : IConversionParameters
{
    /// <inheritdoc />
    public bool RipMode { get; set; }

    /// <inheritdoc />
    public bool SplitMode { get; set; }

    /// <inheritdoc />
    public ConversionModes ConversionMode { get; set; }

    /// <inheritdoc />
    public int CurrentStep { get; set; }

    /// <inheritdoc />
    public int TotalSteps { get; set; }

    /// <inheritdoc />
    public string? SplitSourceFile { get; set; }

    /// <inheritdoc />
    public List<SplitCueItem> SplitList { get; set; }

    /// <inheritdoc />
    public string? StrictTempName { get; set; }

    /// <inheritdoc />
    public bool ForcedMp3Mode { get; set; }

    /// <inheritdoc />
    public double LastStartPosition
    {
        get
        {
            // Starting at 0 means an empty SplitList yields 0 and negative offsets never lower the
            // result; SplitList must be assigned before this getter runs.
            double max = 0;
            foreach (var p in SplitList)
            {
                // Strict comparison keeps the first maximum; for offsets 0, 120.5 and 60 the
                // result is 120.5.
                if (p.StartOffset > max)
                {
                    max = p.StartOffset;
                }
            }
            return max;
        }
    }

    /// <inheritdoc />
    public bool CdRetry { get; set; }

    /// <inheritdoc />
    public int CdRipSpeed { get; set; }
}
