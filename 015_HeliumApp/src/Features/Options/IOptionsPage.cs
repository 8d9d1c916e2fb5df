/*
 * Exposes a single read-write SearchContents string on an options page.
 */
namespace Helium.App.Features.Options;

public interface IOptionsPage
{
    string SearchContents { get; set; }
}
