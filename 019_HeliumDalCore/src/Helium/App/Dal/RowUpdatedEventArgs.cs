/*
 * Carries the identity value of a row that was just inserted.
 */
namespace Helium.App.Dal
{
    public class RowUpdatedEventArgs
    {
        public int Id { get; set; }
    }
}
