/*
 * Turns a backslash-separated path into a breadcrumb: the last segment becomes Current, and each
 * ancestor becomes a segment holding its own name and the full path up to it. For example,
 * "C:\Music\Rock\" gives Current "Rock" and segments ("C:", "C:") and ("Music", "C:\Music").
 */
using System.Text.RegularExpressions;
using Helium.Api.Utils.Models;

namespace Helium.Api.Utils.Helpers;

public static class BreadcrumbCreator {
  public static Breadcrumb Create(string path) {
    // Rule out root path fist
    path = path.TrimEnd('\\');
    Breadcrumb breadcrumb = new Breadcrumb {Segments = new List<BreadcrumbSegment>()};

    // Root path is already an explorable location
    int lastSegmentIndex = path.LastIndexOf('\\');
    // Empty paths, paths without backslashes such as "C:", and ones like "\\server" whose last
    // backslash is within the first two characters are returned whole as Current, with no
    // segments.
    if (!path.Contains('\\') || lastSegmentIndex <= 1) {
      breadcrumb.Current = path;
      return breadcrumb;
    }

    breadcrumb.Current = path.Substring(lastSegmentIndex + 1, path.Length - lastSegmentIndex - 1);
    path = path.Remove(lastSegmentIndex);
    Regex reg = new Regex(@"([^\\]+)");
    // This throws when the part before the last segment holds only backslashes, as in "\\\x".
    if (!reg.IsMatch(path)) {
      throw new ArgumentOutOfRangeException(nameof(path), "The Path was not in the correct format");
    }

    string pathBuilder = string.Empty;
    bool isFirst = true;
    foreach (Match match in reg.Matches(path)) {
      pathBuilder = pathBuilder == string.Empty ? match.Value : $"{pathBuilder}\\{match.Value}";
      string segmentName = match.Value;
      // For example, "\\srv\share\dir" gives segments "\\srv" and "\\srv\share", because the regex
      // drops the leading backslashes.
      if (isFirst && !pathBuilder.Contains(":")) {
        // UNC paths get their leading double backslash back
        pathBuilder = $"\\\\{pathBuilder}";
        segmentName = $"\\\\{segmentName}";
      }

      BreadcrumbSegment segment = new BreadcrumbSegment {
        Name = segmentName,
        Path = pathBuilder
      };

      breadcrumb.Segments.Add(segment);
      isFirst = false;
    }

    return breadcrumb;
  }
}
