/*
 * Plain album collection record holding only an Id and a Name.
 */
namespace Helium.Api.Models.V4.Entities
{
    public class AlbumCollection
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
