/*
 * Event signature and payload carrying a newly inserted row's id.
 */
namespace Helium.Dal.Core
{
    public delegate void RowUpdatedEventHandler(object sender,RowUpdatedEventArgs e);
    public class RowUpdatedEventArgs
    {
        public int Id { get; set; }
    }
}
