/*
 * Defines a paged list of labels, the label view it holds, and a fuller label view that adds
 * profile, parentage, sublabels and totals. The fuller view inherits every base field but hides
 * the base CountryId with a nullable one.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Helium.Api.Models.ViewModels
{
    public class LabelsViewModel
    {
        /// <summary>
        /// Only Pagination is created here; Labels stays null until set.
        /// </summary>
        public LabelsViewModel()
        {
            this.Pagination = new Pagination();
        }
        public IEnumerable<LabelViewModel> Labels { get; set; }
        public Pagination Pagination { get; set; }
    }
    
    public class LabelViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        [JsonIgnore]
        public string LabelPicturePath { get; set; }
        /// <summary>
        /// True when LabelPicturePath is neither null nor empty; the path itself is left out of
        /// JSON.
        /// </summary>
        public bool HasPicture => !string.IsNullOrEmpty(LabelPicturePath);
        public int NumberOfTracks { get; set; }
        public int CountryId { get; set; }
        public string CountryName { get; set; }
    }
    
    public class LabelFullViewModel : LabelViewModel
    {
        public string Profile { get; set; }
        public string LabelUrl { get; set; }
        public string ContactInfo { get; set; }
        public int? ParentLabelId { get; set; }
        public string ParentLabelName { get; set; }
        /// <summary>
        /// Declared with new, this nullable CountryId is stored apart from the base int one, so the
        /// value read depends on whether the object is held as LabelViewModel or
        /// LabelFullViewModel.
        /// </summary>
        public new int? CountryId { get; set; }
        public int? Formed { get; set; }
        public int? Disbanded { get; set; }
        public IEnumerable<Entities.Label> SubLabels { get; set; }
        public int TotalTracks { get; set; }
        public int TotalAlbums { get; set; }
        public int AverageRating { get; set; }
        public int TotalLength { get; set; }
        public int ArtistCount { get; set; }
        public int FavouriteCount { get; set; }
    }
}
