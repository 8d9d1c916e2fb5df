/*
 * Reads labels: all labels, one by id, those for a letter, the sub-labels under a label, and a
 * label id by name.
 */
using Helium.Api.Models.Entities;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface ILabelDataAccess
{
    IEnumerable<Label> GetAll();

	Label GetById(int id);

	IEnumerable<Label> GetSubLabels(int id);

	IEnumerable<string> GetLetters();

	IEnumerable<Label> GetByLetter(string letter);

	int GetLabelIdByName(string label);
}
