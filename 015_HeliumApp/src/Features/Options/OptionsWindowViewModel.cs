/*
 * Builds the option lists for the options window. It reads the language index file as JSON into
 * the available languages, then calls EnsureAllLanguages on the result. It also creates the Vorbis
 * field list and fills it with defaults.
 */
using System.IO;
using System.Text.Json;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Helpers;
using Helium.App.Helpers.View;

namespace Helium.App.Features.Options;

public class OptionsWindowViewModel : HeliumViewModelBase
{
	public AvailableVorbisFields AvailableVorbisFields { get; set; }

	public AvailableLanguages AvailableLanguages { get; set; }

	public OptionsWindowViewModel()
	{
		var load = File.ReadAllText(Models.Helpers.TalrofenHelpers.LanguageIndexFile);
		AvailableLanguages = JsonSerializer.Deserialize<AvailableLanguages>(load);
		AvailableLanguages.EnsureAllLanguages();
		AvailableVorbisFields = new AvailableVorbisFields();
		AvailableVorbisFields.DefaultPopulate();
	}

	public static void OnLoaded()
	{
	}
}
