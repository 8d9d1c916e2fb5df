/*
 * Holds bindable toolbar items that can be loaded, saved or default-initialized.
 */
using System.Collections.ObjectModel;

namespace Helium.App.Classes;

public interface IToolbarManager
{
	ObservableCollection<ToolbarItem> ToolbarItems { get; set; }
	void LoadData();
	void SaveData();
	void DefaultInit();
}
