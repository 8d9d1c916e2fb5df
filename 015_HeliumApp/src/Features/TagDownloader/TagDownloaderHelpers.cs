/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace Helium.App.Features.TagDownloader
{
    internal class TagDownloaderHelpers
    {
        public TagDownloaderHelpers()
        {
        }
    }
}
