/*
 * Hosts the external API and built-in AI options. The page builds two view models from resolved
 * services. The whole page binds to the server model, and only the AI grid binds to the assistant
 * model. Premium registration and the AI feature toggle decide which grids are shown. Populate
 * loads both models from the global settings. SaveSettings writes them back, for premium users
 * only, and writes the assistant model only when AI is enabled. ApplyServerStateAsync is separate
 * from saving and pushes the saved state to the running server.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static Helium.App.Classes.ActiveFeatures;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Business.Interfaces;

namespace Helium.App.Features.Options.Mcp;

public partial class OptionsMcpPage : Page, IOptionsPage
{
	private readonly OptionsMcpPageVm _vm;
	private readonly OptionsAiAssistantVm _aiVm;

	public OptionsMcpPage()
	{
		InitializeComponent();
		_vm = new OptionsMcpPageVm(ServiceLocator.Instance.Resolve<IMcpServerHost>(), ServiceLocator.Instance.Log);
		_aiVm = new OptionsAiAssistantVm(
			ServiceLocator.Instance.Resolve<IAiChatService>(),
			ServiceLocator.Instance.Log,
			key => TranslationHelper.GetString(key),
			GeneralAppHelpers.OpenUrl);
		// The page and the AI grid get separate data contexts.
		DataContext = _vm;
		BuiltInAiGrid.DataContext = _aiVm;

		var registered = GeneralAppHelpers.IsPremiumVersion;
		UnregisteredGrid.Visibility = registered ? Visibility.Collapsed : Visibility.Visible;
		BuiltInAiGrid.Visibility = registered && AiEnabled ? Visibility.Visible : Visibility.Collapsed;
		McpGrid.Visibility = registered ? Visibility.Visible : Visibility.Collapsed;
		// When the AI section is hidden, the MCP grid gets an 8-unit top margin in its place.
		if (!AiEnabled)
			McpGrid.Margin = new Thickness(0, 8, 0, 0);
	}

	/// <summary>
	/// Read from the feature toggle on every access, not cached.
	/// </summary>
	private static bool AiEnabled => FeatureTogglerValues.AiEnabled;

	public string SearchContents { get; set; }

	public void Populate()
	{
		_vm.Load(HeliumGlobal.Instance);
		_aiVm.Load(HeliumGlobal.Instance);
		// The password box is not bound, so it is emptied on each load rather than filled from
		// settings.
		ApiKeyBox.Clear();
	}

	public void SaveSettings()
	{
		if (!GeneralAppHelpers.IsPremiumVersion) return;
		_vm.Save(HeliumGlobal.Instance);
		// When AI is off, its stored settings are left as they were.
		if (AiEnabled)
			_aiVm.Save(HeliumGlobal.Instance);
	}

	/// <summary>Apply the saved connection settings to the running server.</summary>
	public Task ApplyServerStateAsync()
	{
		// Non-premium users get an already completed task, and the server is not touched.
		return GeneralAppHelpers.IsPremiumVersion ? _vm.ApplyServerStateAsync() : Task.CompletedTask;
	}

	private void ApiKeyBox_PasswordChanged(object sender, RoutedEventArgs e)
	{
		// The password box has no binding, so each change copies the typed key into the assistant
		// model.
		_aiVm.PendingApiKey = ApiKeyBox.Password;
	}

	private void ProviderComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// Clearing the box also clears the pending key.
		ApiKeyBox.Clear();
	}
}
