/*
 * Declares label queries: filtered listing, a full view by id, view models by letter, and id
 * lookup by name.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface ILabelService
{
    LabelsViewModel GetAll(LabelFilter? labelFilter);

    LabelFullViewModel GetById(int labelId);

    IEnumerable<LabelViewModel> GetByLetter(string letter);

    int GetLabelIdByName(string label);
}
