/*
 * Names three kinds of saved template: search, smart playlist and action manager.
 */
namespace Helium.App.Models.Types
{
	public enum TemplateType { AdvancedSearch, SmartPlaylists, ActionManager }
}
