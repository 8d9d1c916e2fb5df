/*
 * Carries a numeric id together with an optional added date.
 */
namespace Helium.App.Dal.Interfaces;

public class IdAddedDateHolder
{
    public int Id { get; set; }
    public DateTime? Added { get; set; }

    public IdAddedDateHolder()
    {
    }
}
