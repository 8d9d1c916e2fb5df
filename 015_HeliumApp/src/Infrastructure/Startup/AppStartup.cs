/*
 * Runs the application's startup sequence. It enforces a single instance, calls each startup
 * service in a fixed order, shows a splash screen on its own UI thread, creates the shared album
 * view model and shows the main window. Apart from the logger, single-instance guard, global state
 * and view factory, every service is injected as a factory and obtained only when its step is
 * reached. A StartupException, or any other exception, stops the sequence and shuts the
 * application down; only the general case shows a message box and hides the splash.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Exceptions;
using Helium.App.Infrastructure.Telemetry;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.ViewModels;
using Helium.Business.Helpers;
using Helium.Core.Utils;
using Helium.Downloading;
using ZalreLia.Helpers;

namespace Helium.App.Infrastructure.Startup
{
	public class AppStartup
	{
		private readonly IImLog _logger;
		private readonly ISingleInstanceApp _singleInstanceApp;
		private readonly IGlobalState _globalState;
		private readonly IViewFactory _viewFactory;
		/// <summary>
		/// Each factory below is called at its step in Run, not at construction.
		/// </summary>
		private readonly Func<IAssemblyResolver> _assemblyResolver;
		private readonly Func<ITelemetry> _telemetry;
		private readonly Func<ILicense> _license;
		private readonly Func<IEnsureDatabase> _ensureDatabase;
		private readonly Func<IValidateDatabase> _validateDatabase;
		private readonly Func<IImageCache> _imageCache;
		private readonly Func<ITranslation> _translation;
		private readonly Func<IFileArguments> _fileArguments;
		private readonly Func<IUpdateCheckListener> _updateCheckListener;
		private readonly Func<IRequiredFiles> _requiredFiles;
		private readonly Func<IVorbisFrameManager> _vorbisFrameManager;

		private readonly Func<IBetaExpiration> _betaExpiration;

		public AppStartup(IImLog logger, ISingleInstanceApp singleInstanceApp, IGlobalState globalState, IViewFactory viewFactory ,Func<IAssemblyResolver> assemblyResolver,
							Func<ITelemetry> telemetry, Func<ILicense> license,
							Func<IEnsureDatabase> ensureDatabase, Func<IValidateDatabase> validateDatabase, Func<IImageCache> imageCache, Func<ITranslation> translation,
							Func<IFileArguments> fileArguments, Func<IUpdateCheckListener> updateCheckListener, 
							Func<IRequiredFiles> requiredFiles, Func<IVorbisFrameManager> vorbisFrameManager, 
							Func<IBetaExpiration> betaExpiration)
		{
			_logger = logger;
			_telemetry = telemetry;
			_license = license;
			_ensureDatabase = ensureDatabase;
			_validateDatabase = validateDatabase;
			_imageCache = imageCache;
			_translation = translation;
			_fileArguments = fileArguments;
			_updateCheckListener = updateCheckListener;
			_requiredFiles = requiredFiles;
			_vorbisFrameManager = vorbisFrameManager;

			_betaExpiration = betaExpiration;

			_singleInstanceApp = singleInstanceApp;
			_globalState = globalState;
			_viewFactory = viewFactory;
			_assemblyResolver = assemblyResolver;
        }
		public void Run(Application application, string[] arguments)
		{
			_logger.Info($"Starting Helium version: {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString()}");
			try
			{
				// The shared stopwatch starts first, so its elapsed time covers the whole startup.
				GlobalTimer.Instance.Start();
				GeneralAppHelpers.ClearLogs();

				// The resolve handler is hooked before any other service is used, so dependent
				// assemblies from the plugins or base folder can be found during the later steps.
				_assemblyResolver().Init();

				// When the single-instance service rejects this start, the process shuts down
				// before any later step runs.
				if (!_singleInstanceApp.Init(arguments))
				{
					application.Shutdown();
					return;
				}

				_globalState.IsRunning = true;
				// Throws StartupException when required files are missing; the first catch turns
				// that into a shutdown.
				_requiredFiles().Verify(arguments);
				_telemetry().Init();
				// Must come before the database steps, because the database check reads
				// GeneralAppHelpers.IsPremiumVersion, which this step sets.
				_license().Init();
				// Before the database steps, whose messages are translated.
				_translation().Init();
				_ensureDatabase().Init();
				_validateDatabase().Init();

				_updateCheckListener().Init();
				
				// The cache folder is derived from the connection data hash, so this step must
				// follow the database steps that fill the connection data.
				_imageCache().Init();
				_vorbisFrameManager().Init(TalrofenHelpers.VorbisMapperFile);
				FlagManager.Init();
				_betaExpiration().CheckAppExpired();
				_fileArguments().Init(arguments);

				OrderByHelper.SetLogger(_logger);

				_logger.Info("startup(2)");
				
				// A positive value overrides the default frame rate of every WPF timeline. Zero or
				// less keeps the default.
				if (HeliumGlobal.Instance.DesiredFrameRate > 0)
				{
					Timeline.DesiredFrameRateProperty.OverrideMetadata(
						typeof(Timeline),
						new FrameworkPropertyMetadata { DefaultValue = HeliumGlobal.Instance.DesiredFrameRate });
				}

				_logger.Info("startup(3)");
				// Lets this thread wait until the splash window exists. The using declaration
				// disposes the event when Run leaves the try block.
				using var splashLoaded = new ManualResetEventSlim(false);

				// The splash runs on its own STA thread with its own dispatcher loop, so it stays
				// responsive while this thread finishes startup.
				var splashThread = new Thread(() =>
				{
					SplashScreenHelper.SplashScreen = new SplashScreenView();
					SplashScreenHelper.Show();
					splashLoaded.Set();
					System.Windows.Threading.Dispatcher.Run();
				});

				splashThread.SetApartmentState(ApartmentState.STA);
				// Marked as a background thread so it does not keep the process alive once the
				// foreground threads end.
				splashThread.IsBackground = true;
				splashThread.Start();
				splashLoaded.Wait();

				// The album pages share one view model (Application.Current.Resources["AlbumViewModel"]). Its businesses
				// come from the container and open the library, so it is made here, once the library has been validated
				// and before the main window restores the last view.
				application.Resources["AlbumViewModel"] = new AlbumViewModel();

				_logger.Info("startup(4)");
				_viewFactory.Resolve<MainVm>().Show();
				_logger.Info("startup(5)");

			}
			catch (StartupException startupex)
			{
				// No dialog is shown here; RequiredFiles shows its own message box before it
				// throws.
				_logger.Error($"Helium was unable to start and will be forcibly shut down. Reason: {startupex.Reason}.", startupex, false);
				application.Shutdown();
			}
			catch (Exception ex)
			{
				_logger.Error("Unable to start Helium.", ex, false);
				// For any unexpected failure, the user sees a message, the splash is closed and
				// the application shuts down.
				MessageBox.Show("Helium failed to start.\n\nPlease try to start it again, and if it fails, please visit the following URL for more information: http://support.northwind.example/solution/articles/9000077989-help-the-application-does-not-start-");
				SplashScreenHelper.Hide();
				application.Shutdown();
			}

			// Reached after success and after either catch, but not after the single-instance
			// early return.
			_logger.Info("App startup completed.");
		}
	}
}
