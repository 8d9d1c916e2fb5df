namespace Helium.App.Classes;

/// <summary>
/// A program the user starts on the selected files (Options, external applications): its name as shown, the
/// executable and the command-line parameters.
/// </summary>
public class ExternalApplication
{
	public string Description { get; set; }

	public string Target { get; set; }

	public string Parameters { get; set; }
}
