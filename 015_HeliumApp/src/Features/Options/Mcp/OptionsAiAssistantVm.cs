using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Business.Interfaces;
using Helium.Ai;
using Helium.Ai.Cli;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Mcp;

/// <summary>
/// A provider entry for the AI settings page, paired with how to obtain its
/// API key online.
/// </summary>
public sealed record AiProviderOption(AiProvider Provider, string DisplayName, string ApiKeyUrl);

/// <summary>
/// A selectable model for the AI settings page. The model list is rebuilt
/// whenever the provider or connection approach changes; the user's saved
/// model is looked up by its value (case-insensitively) and added to the
/// list when it isn't one of the suggested entries.
/// </summary>
public sealed record AiModelOption(string Value, string DisplayName);

/// <summary>
/// ViewModel for the AI settings page. <see cref="Load"/> and <see cref="Save"/>
/// are called around the standard options apply cycle.
///
/// API keys are write-only: only whether one is saved ever changes the state;
/// a newly typed key is held in <see cref="_pendingKeys"/> and only reaches
/// storage in <see cref="Save"/>. The same applies to a Remove: it's
/// recorded in <see cref="_removedKeys"/> and only actually deleted from
/// storage by <see cref="Save"/>, after the user clicks OK, so Cancel leaves
/// the existing key untouched.
/// </summary>
public sealed class OptionsAiAssistantVm : ViewModelBase
{
    private readonly IAiChatService _chatService;
    private readonly IImLog _log;
    private readonly Func<string, string> _translate;
    private readonly Action<string> _openUrl;
    private AiProviderOption _selectedProvider;
    private bool _useLocalCli;
    private readonly Dictionary<AiProvider, string> _pendingKeys = new();
    private readonly HashSet<AiProvider> _removedKeys = new();
    private AiModelOption _selectedModel;
    private IReadOnlyList<AiModelOption> _modelOptions = System.Array.Empty<AiModelOption>();
    private bool _isTesting;
    private string _testStatusText = string.Empty;

    /// <summary>
    /// Fixed order; the first entry is the default selection.
    /// </summary>
    public IReadOnlyList<AiProviderOption> Providers { get; } =
    [
        new(AiProvider.Anthropic, "Anthropic (Claude)", "https://console.anthropic.com/settings/keys"),
        new(AiProvider.OpenAI, "OpenAI (GPT)", "https://platform.openai.com/api-keys"),
        new(AiProvider.Gemini, "Google (Gemini)", "https://aistudio.google.com/apikey"),
    ];

    public OptionsAiAssistantVm(IAiChatService chatService, IImLog log, Func<string, string> translate, Action<string> openUrl)
    {
        _chatService = chatService;
        _log = log;
        _translate = translate;
        _openUrl = openUrl;
        _selectedProvider = Providers[0];

        RemoveKeyCommand = new RelayCommand(_ => RemoveKey(), () => HasSavedKey);
        TestConnectionCommand = new RelayCommand(async _ => await TestConnectionAsync(), () => !_isTesting);
        GetApiKeyCommand = new RelayCommand(_ => _openUrl(SelectedProvider.ApiKeyUrl));
    }

    public RelayCommand RemoveKeyCommand { get; }
    public RelayCommand TestConnectionCommand { get; }
    public RelayCommand GetApiKeyCommand { get; }

    public AiProviderOption SelectedProvider
    {
        get => _selectedProvider;
        set
        {
            if (value is null || value == _selectedProvider) return;
            _selectedProvider = value;
            // Keep the old local-CLI state only if both providers support it; moving from
            // a CLI provider to an API-only one resets back to the API-key approach.
            _useLocalCli &= CanUseLocalCli;
            ResetModel();
            TestStatusText = string.Empty;
            OnPropertyChanged(nameof(SelectedProvider));
            RefreshConnectionState();
        }
    }

    /// <summary>Anthropic and OpenAI (through the local Codex CLI) can be used via a local CLI.</summary>
    public bool CanUseLocalCli => SelectedProvider.Provider is AiProvider.Anthropic or AiProvider.OpenAI;

    /// <summary>
    /// OpenAI is the only CLI-capable provider that goes through Codex, so this decides which
    /// label, hint and not-found text apply.
    /// </summary>
    private bool IsCodex => SelectedProvider.Provider == AiProvider.OpenAI;

    /// <summary>
    /// OpenAI gets its own option label rather than reusing the Claude one,
    /// which would otherwise claim "Claude" next to OpenAI.
    /// </summary>
    public string LocalCliOptionText => _translate(IsCodex ? "AiConnectionCodex" : "AiConnectionClaudeCode");
    public string CliHintText => _translate(IsCodex ? "AiCodexHint" : "AiClaudeCodeHint");
    private string CliNotFoundText => _translate(IsCodex ? "AiCodexNotFound" : "AiCliNotFound");

    public bool UseLocalCli
    {
        get => _useLocalCli;
        set
        {
            // A request for local CLI on a provider without one is turned into false, so
            // UseLocalCli is only ever true when CanUseLocalCli holds.
            var requested = value && CanUseLocalCli;
            if (requested == _useLocalCli) return;
            _useLocalCli = requested;
            // The two approaches have different model lists, so switching one
            // invalidates whatever the other had.
            ResetModel();
            TestStatusText = string.Empty;
            RefreshConnectionState();
        }
    }

    /// <summary>
    /// Inverse of <see cref="UseLocalCli"/>, for binding the API-key option.
    /// </summary>
    public bool UseApiKey
    {
        get => !UseLocalCli;
        set => UseLocalCli = !value;
    }

    public string CliStatusText
    {
        get
        {
            // Evaluated on every read, so the displayed path reflects the CLI as found at the
            // moment of the last RefreshConnectionState notification.
            var path = _chatService.LocateCli(SelectedProvider.Provider);
            return path is null
                ? CliNotFoundText
                : string.Format(_translate(IsCodex ? "AiCodexFound" : "AiCliFound"), path);
        }
    }

    /// <summary>
    /// This approach's own model list. API-key mode uses the chosen
    /// provider's suggestions; local-CLI mode puts "CLI default" first,
    /// followed by the CLI's static suggested models.
    /// </summary>
    public IReadOnlyList<AiModelOption> ModelOptions => _modelOptions;

    public AiModelOption SelectedModel
    {
        get => _selectedModel;
        set
        {
            if (value is null || value == _selectedModel) return;
            _selectedModel = value;
            OnPropertyChanged(nameof(SelectedModel));
            OnPropertyChanged(nameof(Model));
        }
    }

    /// <summary>
    /// Flat string view of the selected model, for Load/Save. Setting it
    /// rebuilds <see cref="ModelOptions"/>; a value that isn't in the list
    /// gets added so it is still selected rather than silently replaced.
    /// </summary>
    public string Model
    {
        get => _selectedModel?.Value ?? string.Empty;
        set
        {
            var options = UseLocalCli
                ? SuggestedModelsForLocalCli()
                : Helium.Ai.AiModels.Suggested(SelectedProvider.Provider).Select(m => new AiModelOption(m, m)).ToList();
            // Matching is by trimmed value, ignoring case, so a saved "Sonnet" selects the
            // suggested "sonnet" entry instead of adding a duplicate.
            var match = options.FirstOrDefault(o => string.Equals(o.Value, value.Trim(), System.StringComparison.OrdinalIgnoreCase))
                        ?? new AiModelOption(value.Trim(), value.Trim());
            // Only an unknown value is appended, at the end of the list, so the selection is never
            // silently swapped for a suggested model.
            if (!options.Contains(match)) options.Add(match);
            // The list is replaced wholesale rather than edited, so the previous approach's
            // entries never linger after a provider or mode switch.
            _modelOptions = options;
            _selectedModel = match;
            OnPropertyChanged(nameof(ModelOptions));
            OnPropertyChanged(nameof(SelectedModel));
            OnPropertyChanged(nameof(Model));
        }
    }

    /// <summary>
    /// The empty value stands for "let the CLI choose", which is why ResetModel uses an empty
    /// string in local-CLI mode. Claude suggestions are shown with a capitalised first letter, e.g.
    /// "opus" as "Opus", and this assumes no suggestion is empty.
    /// </summary>
    private List<AiModelOption> SuggestedModelsForLocalCli() =>
        IsCodex
            ? [new(string.Empty, _translate("AiModelCodexDefault")), .. CodexCli.SuggestedModels.Select(m => new AiModelOption(m, m))]
            : [new(string.Empty, _translate("AiModelCliDefault")), .. ClaudeCodeCli.SuggestedModels.Select(m => new AiModelOption(m, char.ToUpperInvariant(m[0]) + m[1..]))];

    public string PendingApiKey
    {
        set
        {
            // A blank entry withdraws the pending key instead of queuing an empty key to be saved.
            if (string.IsNullOrWhiteSpace(value))
                _pendingKeys.Remove(SelectedProvider.Provider);
            else
                _pendingKeys[SelectedProvider.Provider] = value.Trim();
            TestStatusText = string.Empty;
        }
    }

    /// <summary>
    /// A key marked for removal counts as gone straight away, even though storage still holds it
    /// until Save.
    /// </summary>
    public bool HasSavedKey => !_removedKeys.Contains(SelectedProvider.Provider) && _chatService.HasApiKey(SelectedProvider.Provider);

    public string KeyStatusText => _translate(HasSavedKey ? "AiApiKeySaved" : "AiApiKeyNotSaved");

    public string TestStatusText
    {
        get => _testStatusText;
        private set
        {
            _testStatusText = value;
            OnPropertyChanged(nameof(TestStatusText));
        }
    }

    public void Load(HeliumGlobal settings)
    {
        _pendingKeys.Clear();
        _removedKeys.Clear();
        // An unrecognised saved provider falls back to the first entry.
        _selectedProvider = Providers[0];
        foreach (var option in Providers)
        {
            if (option.Provider == settings.AiProvider) _selectedProvider = option;
        }

        // Local CLI is only restored for providers that support it, so a saved CLI mode on Google
        // loads as API-key mode.
        _useLocalCli = settings.AiConnectionMode == AiConnectionMode.LocalCli && CanUseLocalCli;
        // When no model is saved yet, seed with the chosen approach's own
        // default. Otherwise seed the exact saved string (best-effort match
        // against current options; Model's setter adds unknowns) so a value
        // saved by a different approach isn't silently replaced just because
        // this list doesn't contain it; unknown strings pass through verbatim.
        if (string.IsNullOrWhiteSpace(settings.AiModel))
            ResetModel();
        else
            Model = settings.AiModel;

        TestStatusText = string.Empty;
        OnPropertyChanged(nameof(SelectedProvider));
        RefreshConnectionState();
    }

    /// <summary>
    /// Applies removed and typed-in keys to storage and writes the provider,
    /// connection mode and model to <paramref name="settings"/>. A Remove
    /// happens here, not when the user clicked Remove, so Cancel doesn't
    /// delete a key the user might have wanted back.
    /// </summary>
    public void Save(HeliumGlobal settings)
    {
        // Removals run before pending keys, so removing a key and then typing a new one for the
        // same provider ends with the new key stored.
        foreach (var provider in _removedKeys)
            _chatService.SetApiKey(provider, null);
        foreach (var (provider, key) in _pendingKeys)
            _chatService.SetApiKey(provider, key);
        settings.AiProvider = SelectedProvider.Provider;
        // ClaudeCode is written for any local CLI, Codex included; Load reads it back the same
        // way.
        settings.AiConnectionMode = UseLocalCli ? AiConnectionMode.LocalCli : AiConnectionMode.ApiKey;
        settings.AiModel = Model.Trim();
    }

    public async Task TestConnectionAsync()
    {
        // Disabling the Test command while running prevents overlapping tests; the finally block
        // always re-enables it, whatever the outcome.
        _isTesting = true;
        TestStatusText = _translate("AiTesting");
        CommandManager.InvalidateRequerySuggested();
        try
        {
            var provider = SelectedProvider.Provider;
            var mode = UseLocalCli ? AiConnectionMode.LocalCli : AiConnectionMode.ApiKey;
            var pendingKey = _pendingKeys.GetValueOrDefault(provider);
            // A key removed but not yet saved still exists in storage, so without this check the
            // test would succeed using the key the user just removed.
            if (mode == AiConnectionMode.ApiKey && pendingKey is null && _removedKeys.Contains(provider))
                throw new AiAssistantNotReadyException(AiNotReadyReason.MissingApiKey);
            await _chatService.TestConnectionAsync(provider, mode, pendingKey, Model);
            TestStatusText = _translate("AiTestSucceeded");
        }
        catch (AiAssistantNotReadyException)
        {
            // Other exception types are not caught here and propagate out of the command.
            TestStatusText = _translate("AiApiKeyNotSaved");
        }
        catch (AiCliNotFoundException)
        {
            TestStatusText = CliNotFoundText;
        }
        catch (AiProviderException ex)
        {
            _log.Warning("AI connection test failed: " + ex.Message);
            TestStatusText = string.Format(_translate("AiTestFailed"), ex.Message);
        }
        catch (HttpRequestException ex)
        {
            _log.Warning("AI connection test failed: " + ex.Message);
            TestStatusText = string.Format(_translate("AiTestFailed"), ex.Message);
        }
        finally
        {
            _isTesting = false;
            CommandManager.InvalidateRequerySuggested();
        }
    }

    private void RemoveKey()
    {
        // A key typed and then removed before saving is discarded as well, so Save neither writes
        // it nor leaves it pending.
        _pendingKeys.Remove(SelectedProvider.Provider);
        _removedKeys.Add(SelectedProvider.Provider);
        TestStatusText = string.Empty;
        RefreshKeyState();
    }

    /// <summary>
    /// Setting Model rebuilds ModelOptions for the current provider and approach, so this is what
    /// refreshes the list after a switch.
    /// </summary>
    private void ResetModel() => Model = UseLocalCli ? string.Empty : Helium.Ai.AiModels.Default(SelectedProvider.Provider);

    private void RefreshConnectionState()
    {
        OnPropertyChanged(nameof(CanUseLocalCli));
        OnPropertyChanged(nameof(UseLocalCli));
        OnPropertyChanged(nameof(UseApiKey));
        OnPropertyChanged(nameof(CliStatusText));
        OnPropertyChanged(nameof(LocalCliOptionText));
        OnPropertyChanged(nameof(CliHintText));
        RefreshKeyState();
    }

    private void RefreshKeyState()
    {
        OnPropertyChanged(nameof(HasSavedKey));
        OnPropertyChanged(nameof(KeyStatusText));
        // Re-evaluates RemoveKeyCommand's CanExecute, which depends on HasSavedKey.
        CommandManager.InvalidateRequerySuggested();
    }
}
