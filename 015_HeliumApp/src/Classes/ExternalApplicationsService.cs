using System.Text.Json;
using Helium.Abstractions.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Classes;

/// <summary>
/// Keeps the user's external applications in externalapplications.json in the program's root folder, as the other
/// per-user lists (moods, filters, toolbar) are kept. A missing or unreadable file gives an empty list.
/// </summary>
public class ExternalApplicationsService : IExternalApplicationsService
{
	private readonly IImLog _log;

	public ExternalApplicationsService(IImLog log)
	{
		_log = log;
	}

	private static string FileName => Path.Combine(TalrofenHelpers.AppRootFolder, "externalapplications.json");

	public List<ExternalApplication> ExternalApplications { get; set; } = new();

	public void Load()
	{
		try
		{
			ExternalApplications = File.Exists(FileName)
				? JsonSerializer.Deserialize<List<ExternalApplication>>(File.ReadAllText(FileName)) ?? new List<ExternalApplication>()
				: new List<ExternalApplication>();
		}
		catch (Exception ex)
		{
			_log.Warning("Unable to load external applications: " + ex.Message);
			ExternalApplications = new List<ExternalApplication>();
		}
	}

	public void Save()
	{
		try
		{
			File.WriteAllText(FileName, JsonSerializer.Serialize(ExternalApplications));
		}
		catch (Exception ex)
		{
			_log.Warning("Unable to save external applications: " + ex.Message);
		}
	}
}
