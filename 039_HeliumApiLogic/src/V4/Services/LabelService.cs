/*
 * Serves label lists and details from the label data access. GetAll loads every label, narrows
 * them by free text, sorts by name and then pages in memory, so filtering and paging never reach
 * the data layer. GetById merges one label with its sub-labels, which come from a second
 * data-access call.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Api.Logic.V4.Services
{
    public class LabelService : ILabelService
    {
        public LabelService(ILabelDataAccess labelDataAccess)
        {
            _labelDataAccess = labelDataAccess;
        }

        public LabelsViewModel GetAll(LabelFilter labelFilter)
        {
            IEnumerable<Label> labels = _labelDataAccess.GetAll();
            
            // Null or empty free text skips the filter. Otherwise a label matches on a
            // case-insensitive substring test under the current culture.
            if (!string.IsNullOrEmpty(labelFilter.FreeText))
            {
                labels = labels.Where(l => l.Name.Contains(labelFilter.FreeText, System.StringComparison.CurrentCultureIgnoreCase));
            }
            
            labels = labels.OrderBy(l => l.Name);

            // Sorting comes before paging, so each page holds names that are consecutive in order.
            return FilterByPagination(labels.ToViewModels().ToList(), labelFilter);
        }

        public LabelFullViewModel GetById(int labelId)
        {
            LabelFullViewModel label = _labelDataAccess.GetById(labelId).ToFullViewModel();
            label.SubLabels = _labelDataAccess.GetSubLabels(labelId);

            return label;
        }

        public IEnumerable<LabelViewModel> GetByLetter(string letter)
        {
            return _labelDataAccess.GetByLetter(letter).ToViewModels();
        }

        public int GetLabelIdByName(string label)
        {
            return _labelDataAccess.GetLabelIdByName(label);
        }

        /// <summary>
        /// Example: with 25 labels, StartIndex 10 and PageSize 10, TotalItems is 25 and 15 labels
        /// remain after the skip. ItemsLeft is then 5, ten labels are returned and the next
        /// StartIndex is 20. With StartIndex 20 only 5 labels remain, ItemsLeft clamps to 0 and 5
        /// labels come back. The returned StartIndex is always the old one plus PageSize, even past
        /// the end.
        /// </summary>
        private static LabelsViewModel FilterByPagination(List<LabelViewModel> labelViewModelList, LabelFilter paginationFilter)
        {
            var labelsViewModel = new LabelsViewModel();
            // Items count
            int itemsCount = labelViewModelList.Count;

            if (paginationFilter.StartIndex > 0)
            {
                labelViewModelList = labelViewModelList.Skip(paginationFilter.StartIndex).ToList();
            }

            // Items left to show
            int itemsLeft = labelViewModelList.Count;

            labelsViewModel.Pagination.ItemsLeft = itemsLeft - paginationFilter.PageSize > 0
                        ? itemsLeft - paginationFilter.PageSize
                        : 0;

            IEnumerable<LabelViewModel> albums = labelViewModelList.Take(paginationFilter.PageSize);

            labelsViewModel.Labels = albums;

            labelsViewModel.Pagination.StartIndex = paginationFilter.StartIndex + paginationFilter.PageSize;
            labelsViewModel.Pagination.PageSize = paginationFilter.PageSize;
            labelsViewModel.Pagination.TotalItems = itemsCount;

            return labelsViewModel;
        }

        private ILabelDataAccess _labelDataAccess;
    }
}
