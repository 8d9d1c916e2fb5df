using System.Collections.ObjectModel;
using System.Text.Json;
using Helium.Abstractions.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Classes;

/// <summary>
/// Keeps the main toolbar's buttons in toolbar.json in the program's root folder (TalrofenHelpers.ToolbarFile), as
/// the other per-user lists are kept. A missing or unreadable file gives the default toolbar.
/// </summary>
public class ToolbarManager : IToolbarManager
{
	private readonly IImLog _log;

	public ToolbarManager(IImLog log)
	{
		_log = log;
	}

	public ObservableCollection<ToolbarItem> ToolbarItems { get; set; } = new();

	public void LoadData()
	{
		try
		{
			var items = File.Exists(TalrofenHelpers.ToolbarFile)
				? JsonSerializer.Deserialize<List<ToolbarItem>>(File.ReadAllText(TalrofenHelpers.ToolbarFile))
				: null;
			if (items == null)
			{
				DefaultInit();
				return;
			}

			ToolbarItems = new ObservableCollection<ToolbarItem>(items);
		}
		catch (Exception ex)
		{
			_log.Warning("Unable to load the toolbar: " + ex.Message);
			DefaultInit();
		}
	}

	public void SaveData()
	{
		try
		{
			File.WriteAllText(TalrofenHelpers.ToolbarFile, JsonSerializer.Serialize(ToolbarItems.ToList()));
		}
		catch (Exception ex)
		{
			_log.Warning("Unable to save the toolbar: " + ex.Message);
		}
	}

	/// <summary>
	/// The toolbar of a new installation: adding and updating the library, the tag editors, renaming, converting,
	/// browsing and the options.
	/// </summary>
	public void DefaultInit()
	{
		ToolbarItems = new ObservableCollection<ToolbarItem>(new[]
		{
			ToolbarCommand.AddToDatabase, ToolbarCommand.UpdateLibrary, ToolbarCommand.TagEditor,
			ToolbarCommand.AdvancedTagEditor, ToolbarCommand.RenameFiles, ToolbarCommand.ConvertFiles,
			ToolbarCommand.BrowseAndSearch, ToolbarCommand.Options
		}.Select(x => new ToolbarItem { ToolbarCommand = x, ToolbarButtonColor = ToolbarButtonColor.Blue }));
	}
}
