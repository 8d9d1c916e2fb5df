/*
 * Declares label listing with a LabelFilter, lookup by id or letter, and name-to-id resolution
 * returning a plain int.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface ILabelService
{
    LabelsViewModel GetAll(LabelFilter labelFilter);
    LabelFullViewModel GetById(int labelId);
    IEnumerable<LabelViewModel> GetByLetter(string letter);
    int GetLabelIdByName(string label);
}
