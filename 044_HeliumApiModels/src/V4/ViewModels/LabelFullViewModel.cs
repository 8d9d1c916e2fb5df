/*
 * Extends LabelViewModel with profile text, URL and contact info. It adds the parent label and the
 * country, each as a nullable id plus a name, nullable Formed and Disbanded values, and SubLabels
 * as Label entities.
 */
using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.ViewModels
{
    public class LabelFullViewModel : LabelViewModel
    {
        public string Profile { get; set; }

        public string LabelUrl { get; set; }

        public string ContactInfo { get; set; }

        public int? ParentLabelId { get; set; }

        public string ParentLabelName { get; set; }

        public int? CountryId { get; set; }

        public string CountryName { get; set; }

        public int? Formed { get; set; }

        public int? Disbanded { get; set; }

        public IEnumerable<Label> SubLabels { get; set; }
    }
}
