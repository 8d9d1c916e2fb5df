/*
 * One page of labels with Pagination. The constructor creates Pagination, so it is never null on a
 * new instance.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.V4.ViewModels
{
    public class LabelsViewModel
    {
        public IEnumerable<LabelViewModel> Labels { get; set; }

        public Pagination Pagination { get; set; }

        public LabelsViewModel()
        {
            Pagination = new Pagination();
        }
    }
}
