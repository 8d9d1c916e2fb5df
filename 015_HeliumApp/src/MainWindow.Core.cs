using Helium.Abstractions.Interfaces;
using Helium.App.Helpers.View;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App
{
	/// <summary>
	/// The main window: the part its other files share (construction, log, view model). The ViewFactory creates it
	/// for <see cref="MainVm"/> and hands the view model in.
	/// </summary>
	public partial class MainWindow : RadWindow, IViewModelAware<MainVm>
	{
		private readonly IImLog _log;

		public MainWindow(IImLog log)
		{
			_log = log;
			InitializeComponent();
		}

		public MainVm ViewModel { get; set; }
	}
}
