/*
 * Pairs an integer id with a sequence of result strings.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace Helium.App.Types;

public class ImageDownloadResult
{
    public IEnumerable<string> Results { get; set; }
    public int Id { get; set; }
}
