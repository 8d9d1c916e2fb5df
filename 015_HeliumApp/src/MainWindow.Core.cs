using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.ViewModels;
using Helium.Core.Utils;
using Telerik.Windows.Controls;

namespace Helium.App
{
	/// <summary>
	/// The main window: the part its other files share (construction, log, view model, the state they keep). The
	/// ViewFactory creates it for <see cref="MainVm"/> and hands the view model in.
	/// </summary>
	public partial class MainWindow : RadWindow, IViewModelAware<MainVm>
	{
		private readonly IImLog _log;

		// Parts of the window's template, looked up in OnApplyTemplate.
		private ToggleButton _lsbPaneButton;
		private ToggleButton _rsbPaneButton;
		private RadDropDownButton _mainMenuDropDown;
		private Ellipse _mainMenuHintBadge;
		private RadMenuItem _remoteMenuItem;
		private RadMenuSeparatorItem _remoteSeparator;
		private RadMenuSeparatorItem _backupSeparator;

		// Timers: pending tag jobs, the end of a resize, a stop deferred after the last track.
		private DispatcherTimer _pendingJobTimer;
		private DispatcherTimer _resizeTimer;
		private System.Timers.Timer _deferedStopTimer;

		private Window _window;
		private IntPtr _windowHandle;
		private bool _isActive;
		private bool _dragStarted;

		public MainWindow(IImLog log)
		{
			_log = log;
			InitializeComponent();
			Activated += (_, _) => _isActive = true;
			Deactivated += (_, _) => _isActive = false;
		}

		public MainVm ViewModel { get; set; }

		/// <summary>
		/// Shows a status text (e.g. while pending tag jobs are written); callable from any thread.
		/// </summary>
		public void UpdateStatusbarStatus(string data)
		{
			GeneralAppHelpers.InvokeOnUiThread(() => StatusText.Text = data);
		}

		private static IConnectionProps ConnectionProps => ServiceLocator.Instance.Resolve<IConnectionProps>();

		private static IFromGenerator FromGenerator => ServiceLocator.Instance.Resolve<IFromGenerator>();
	}
}
