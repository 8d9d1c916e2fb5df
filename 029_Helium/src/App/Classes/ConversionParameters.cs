/*
 * Carries the settings for one conversion, rip or split job: the target format, step counters for
 * progress reporting, the split source and its cue items, an optional fixed temp path and a forced
 * MP3 flag.
 */
using System.Collections.Generic;
using Helium.App.Types;
using Helium.Abstractions.Types;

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
                // Starts at 0.0 and keeps the largest StartOffset, so items at 0, 185 and 300
                // seconds give 300; an empty list gives 0.
                var val = 0.0;
                foreach (var item in SplitList)
                {
                    if (item.StartOffset > val)
                        val = item.StartOffset;
                }

                return val;
            }
        }
    }
}
