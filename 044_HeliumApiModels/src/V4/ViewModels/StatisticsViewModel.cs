/*
 * Chart data in two shapes. The first pairs Labels with one Data list of integers. The Alt form
 * pairs Labels with several StatData datasets, each holding its own integer list.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.V4.ViewModels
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
