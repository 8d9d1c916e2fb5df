using System.Windows;

namespace Helium.App.Dialogs
{
	/// <summary>
	/// The splash shown while the program starts; it runs on its own UI thread (see AppStartup).
	/// </summary>
	public partial class SplashScreenView : Window
	{
		public SplashScreenView()
		{
			InitializeComponent();
		}

		public void SetText(string text)
		{
			StatusTextBlock.Text = text;
		}
	}
}
