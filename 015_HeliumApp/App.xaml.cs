using System.Diagnostics;
using System.Windows;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Startup;

namespace Helium.App
{
	/// <summary>
	/// The desktop program. Start-up builds the container and runs <see cref="AppStartup"/>, which shows the main window.
	/// </summary>
	public partial class App : Application
	{
		private int _addedFiles;
		private int _updatedFiles;
		private int _removedFiles;

		/// <summary>
		/// Runs from the start of the process; the main window logs and stops it once it has loaded.
		/// </summary>
		public Stopwatch MainStopWatch { get; } = Stopwatch.StartNew();

		/// <summary>
		/// Set when the program must not overwrite its saved state (e.g. the music explorer tree) on the way out.
		/// </summary>
		public bool AvoidToStoreData { get; set; }

		/// <summary>
		/// The page the main window shows, as the navigation service hosted it (null for a page without a view model).
		/// </summary>
		public Helium.App.Infrastructure.Interfaces.IActiveVm ActiveVm { get; set; }

		public int AddedFiles => _addedFiles;

		public int UpdatedFiles => _updatedFiles;

		public int RemovedFiles => _removedFiles;

		public void ClearAddUpdateInformation()
		{
			_addedFiles = 0;
			_updatedFiles = 0;
			_removedFiles = 0;
		}

		public void SetAddedFiles(int count)
		{
			_addedFiles = count;
		}

		public void SetUpdatedFiles(int count)
		{
			_updatedFiles = count;
		}

		public void SetRemovedFiles(int count)
		{
			_removedFiles = count;
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			AppBootstrapper.ConfigureApplication();
			ServiceLocator.Instance.Resolve<AppStartup>().Run(this, e.Args);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			ServiceLocator.Instance.Resolve<ISingleInstanceApp>().TryReleaseSemaphore();
			base.OnExit(e);
		}
	}
}
