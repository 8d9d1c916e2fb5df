/*
 * Plain data holder for one match: its genre, ID and title.
 */
namespace Helium.App.Dialogs;

public class FreeDbMatch
{
    public FreeDbMatch()
    {
    }

    public string Genre { get; set; }
    public string ID { get; set; }
    public string Title { get; set; }
}
