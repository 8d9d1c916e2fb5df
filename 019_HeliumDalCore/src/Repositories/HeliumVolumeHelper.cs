/*
 * Plain data holder pairing an integer Id with a Path string.
 */
namespace Helium.Dal.Core.Repositories
{
    public class HeliumVolumeHelper
    {
        public int Id { get; set; }
        public string Path { get; set; }
    }
}
