using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Features.McpServer;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Mcp;

/// <summary>
/// View-model for the External API options page. Owns the page's persisted state, the server start/stop state and
/// the connection-info helpers (endpoint, bearer token, ready-to-paste client setup).
/// </summary>
public sealed class OptionsMcpPageVm : ViewModelBase
{
	private readonly IMcpServerHost _serverHost;
	private readonly IImLog _log;

	/// <summary>The enabled state last applied to the running server.</summary>
	private bool _savedEnabled;

	/// <summary>The port last applied to the running server.</summary>
	private int _savedPort;

	private bool _isBusy;
	private bool _isEnabled;


	/// <summary>The port configured on the page.</summary>
	private int _port;

	/// <summary>The token last applied to the running server.</summary>
	private string _savedToken = string.Empty;

	/// <summary>The token configured on the page.</summary>
	private string _token = string.Empty;


	public OptionsMcpPageVm(IMcpServerHost serverHost, IImLog log)
	{
		_serverHost = serverHost;
		_log = log;

		CopyTokenCommand = new RelayCommand(_ => CopyToClipboard(Token));
		RegenerateTokenCommand = new RelayCommand(_ => Token = McpConnectionInfo.NewToken());
		CopyClaudeCodeCommand = new RelayCommand(_ => CopyToClipboard(McpConnectionInfo.ClaudeCodeCommand(Port, Token)));
		CopyClaudeDesktopConfigCommand = new RelayCommand(_ => CopyToClipboard(McpConnectionInfo.ClaudeDesktopConfig(Port, Token)));
		// Both start and stop are disabled while an operation runs, so clicks cannot overlap;
		// RefreshServerState requeries them afterwards.
		StartServerCommand = new RelayCommand(async _ => await StartNowAsync(), () => !_isBusy && !_serverHost.IsRunning);
		StopServerCommand = new RelayCommand(async _ => await StopNowAsync(), () => !_isBusy && _serverHost.IsRunning);
	}

	/// <summary>Starts the configured server immediately.</summary>
	public RelayCommand StartServerCommand
	{
		get;
	}

	/// <summary>Stops the configured server immediately.</summary>
	public RelayCommand StopServerCommand
	{
		get;
	}

	/// <summary>Copies the bearer token.</summary>
	public RelayCommand CopyTokenCommand
	{
		get;
	}

	/// <summary>Generates a fresh token.</summary>
	public RelayCommand RegenerateTokenCommand
	{
		get;
	}

	/// <summary>Copies the Claude Code registration command.</summary>
	public RelayCommand CopyClaudeCodeCommand
	{
		get;
	}

	/// <summary>Copies the Claude Desktop configuration snippet.</summary>
	public RelayCommand CopyClaudeDesktopConfigCommand
	{
		get;
	}

	public bool IsEnabled
	{
		get => _isEnabled;
		set
		{
			_isEnabled = value;
			OnPropertyChanged(nameof(IsEnabled));
		}
	}

	public int Port
	{
		get => _port;
		set
		{
			_port = value;
			OnPropertyChanged(nameof(Port));
			OnPropertyChanged(nameof(PortValue));
			OnPropertyChanged(nameof(EndpointText));
		}
	}

	/// <summary>The port as a nullable number for the Telerik numeric up/down.</summary>
	public double? PortValue
	{
		get => Port;
		set
		{
			// Values outside 1..65535, or an emptied box, are ignored and the previous port stays.
			if (value is { } v && v >= 1 && v <= ushort.MaxValue)
				Port = (int)v;
		}
	}

	public string Token
	{
		get => _token;
		set
		{
			_token = value;
			OnPropertyChanged(nameof(Token));
		}
	}

	/// <summary>The endpoint for the port currently shown on the page.</summary>
	public string EndpointText => McpConnectionInfo.EndpointFor(Port);

	public string StatusText => _serverHost.IsRunning
		? string.Format(TranslationHelper.GetString("McpStatusRunning"), _serverHost.Endpoint)
		: TranslationHelper.GetString("McpStatusStopped");

	public void Load(HeliumGlobal settings)
	{
		// The saved fields mirror the stored settings so ApplyServerStateAsync can detect what the
		// user changed.
		IsEnabled = _savedEnabled = settings.McpServerEnabled;
		Port = _savedPort = settings.McpServerPort;
		_savedToken = settings.McpServerToken;
		// A blank stored token gets a fresh one on the page, which differs from the saved blank
		// token, so saving while running restarts the server with it.
		Token = string.IsNullOrWhiteSpace(settings.McpServerToken)
			? McpConnectionInfo.NewToken()
			: settings.McpServerToken;
		OnPropertyChanged(nameof(StatusText));
	}

	public void Save(HeliumGlobal settings)
	{
		settings.McpServerEnabled = IsEnabled;
		settings.McpServerPort = Port;
		settings.McpServerToken = Token;
	}

	/// <summary>Applies the settings just saved to the live server: restart it on a new port or token (the endpoint and
	/// token must take effect immediately), and start it when it has been switched on.</summary>
	public async Task ApplyServerStateAsync()
	{
		// Compares against the values last applied, not those just written by Save, so a call
		// after Save sees the user's changes.
		var connectionChanged = _savedPort != Port || _savedToken != Token;
		var freshlyEnabled = IsEnabled && !_savedEnabled;

		// A running server restarts only when port or token changed; a stopped one starts only
		// when just switched on. Turning it off does not stop it here.
		var shouldRun = (_serverHost.IsRunning && connectionChanged) || (freshlyEnabled && !_serverHost.IsRunning);

		// Stopping happens whenever the connection changed, even if the server should not restart,
		// so a stale token or port never keeps serving.
		if (connectionChanged)
			await _serverHost.StopAsync();

		if (shouldRun)
			await StartServerAsync();

		_savedEnabled = IsEnabled;
		// Recorded even when the start failed, so the next apply does not retry the same values.
		MarkConnectionSaved();
	}

	private async Task StartServerAsync()
	{
		_isBusy = true;
		try
		{
			if (!await _serverHost.StartAsync())
				MessageBoxWindow.ShowMessage(string.Format(
					TranslationHelper.GetString("McpStartFailed"), Port), "");
		}
		finally
		{
			_isBusy = false;
			// Runs on failure too, so the status text and command states never stay stuck while
			// busy.
			RefreshServerState();
		}
	}

	private async Task StartNowAsync()
	{
		// Persists port and token before starting, so the server reads the values shown on the
		// page; the enabled flag is left unchanged.
		HeliumGlobal.Instance.McpServerPort = Port;
		HeliumGlobal.Instance.McpServerToken = Token;
		HeliumGlobal.SaveSettings();
		MarkConnectionSaved();
		await StartServerAsync();
	}

	private async Task StopNowAsync()
	{
		_isBusy = true;
		try
		{
			await _serverHost.StopAsync();
		}
		finally
		{
			_isBusy = false;
			RefreshServerState();
		}
	}

	private void MarkConnectionSaved()
	{
		_savedPort = Port;
		_savedToken = Token;
	}

	private void RefreshServerState()
	{
		OnPropertyChanged(nameof(StatusText));
		CommandManager.InvalidateRequerySuggested();
	}

	private void CopyToClipboard(string text)
	{
		try
		{
			// The clipboard can be held by another process; that failure is only logged and the
			// copy is silently skipped.
			Clipboard.SetText(text);
		}
		catch (ExternalException e)
		{
			_log.Warning($"[MCP] Cannot copy to clipboard: {e.Message}");
		}
	}
}
