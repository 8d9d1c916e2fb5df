/*
 * Holds a name, numeric id and extra text as settable properties.
 */
namespace Helium.App.Models.SqlResult
{
    public class MusicExplorerResult
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string OtherData { get; set; }
    }
}
