using Helium.App.Dialogs;

namespace Helium.App.Helpers
{
	/// <summary>
	/// Shows, updates and closes the splash screen from any thread: each call runs on the splash's own dispatcher.
	/// </summary>
	public static class SplashScreenHelper
	{
		public static SplashScreenView SplashScreen { get; set; }

		public static void Show()
		{
			SplashScreen?.Dispatcher.Invoke(() => SplashScreen.Show());
		}

		public static void ShowText(string text)
		{
			SplashScreen?.Dispatcher.Invoke(() => SplashScreen.SetText(text));
		}

		/// <summary>
		/// Closes the splash and ends its thread's dispatcher loop; later calls do nothing.
		/// </summary>
		public static void Hide()
		{
			SplashScreenView splash = SplashScreen;
			if (splash == null)
			{
				return;
			}

			SplashScreen = null;
			splash.Dispatcher.Invoke(() =>
			{
				splash.Close();
				splash.Dispatcher.InvokeShutdown();
			});
		}
	}
}
