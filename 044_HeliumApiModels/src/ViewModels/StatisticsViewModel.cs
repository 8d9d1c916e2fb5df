/*
 * Holds chart data: one form pairs labels with a single integer series, the other with several
 * datasets, each holding its own integer list.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class StatisticsViewModel
    {
        public List<string> Labels { get; set; }
        public List<int> Data { get; set; }
    }

    public class StatisticsViewModelAlt
    {
        public List<string> Labels { get; set; }
        public List<StatData> Datasets { get; set; }
    }

    public class StatData
    {
        public List<int> Data { get; set; }
    }
}
