/*
 * Carries a conversion's mode flags, step counters and split data; the split list feeds
 * LastStartPosition, which scans it for the latest start offset.
 */
using Helium.Abstractions.Types;
using Helium.App.Types;
using System.Collections.Generic;

namespace Helium.App.Classes
{
    public class ConversionParameters
    {
        public bool RipMode { get; set; }
        public bool SplitMode { get; set; }
        public ConversionModes ConversionMode { get; set; }
        public int CurrentStep { get; set; }
        public int TotalSteps { get; set; }

        public string SplitSourceFile { get; set; }

        public List<SplitCueItem> SplitList { get; set; }
        public string StrictTempName { get; set; }

        public bool ForcedMp3Mode { get; set; }


        public double LastStartPosition
        {
            get
            {
                // Starts at zero, so an empty list or a list of only negative offsets gives 0, and
                // SplitList must be set before reading; for example, offsets 0, 12.5 and 7 give
                // 12.5.
                double lastStartPosition = 0;
                foreach (SplitCueItem item in SplitList)
                {
                    if (item.StartOffset > lastStartPosition)
                        lastStartPosition = item.StartOffset;
                }
                return lastStartPosition;
            }
        }
    }
}
