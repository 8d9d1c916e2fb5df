/*
 * Holds a settable list of external applications that can be loaded and saved.
 */
namespace Helium.App.Classes;

using System.Collections.Generic;

public interface IExternalApplicationsService
{
	List<ExternalApplication> ExternalApplications { get; set; }
	void Load();
	void Save();
}
