/*
 * Declares label reads by id, letter and sub-label, plus GetLabelIdByName, which maps a label name
 * to an integer id.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface ILabelDataAccess
{
    IEnumerable<Label> GetAll();

    Label GetById(int id);

    IEnumerable<Label> GetSubLabels(int id);

    IEnumerable<string> GetLetters();

    IEnumerable<Label> GetByLetter(string letter);

    int GetLabelIdByName(string label);
}
