/*
 * Settings read by StringToTag: the parse mode, greedy matching, and the lists that drive filename
 * cleanup and user templates. The constructor creates every list empty, so callers can add items
 * without null checks.
 */
using System.Collections.Generic;

namespace Helium.Business.StringToTag.Models
{
    public class StringToTagSettings
    {
        public ParseMode ParseMode { get; set; }
        public bool GreedyMode { get; set; }
        public List<string> RemoveList { get; set; }
        public List<string> RemoveEndList { get; set; }
        public List<string> UserDefinedTemplates { get; set; }
        public List<ReplacementItem> ReplaceList { get; set; }

        public StringToTagSettings()
        {
            RemoveList = new List<string>();
            RemoveEndList = new List<string>();
            UserDefinedTemplates = new List<string>();
            ReplaceList = new List<ReplacementItem>();
        }

        /// <summary>
        /// Only turns greedy matching on; ParseMode keeps its default, Normal, the first enum
        /// member.
        /// </summary>
        public void DefaultInit()
        {
            GreedyMode = true;
        }

    }
}
