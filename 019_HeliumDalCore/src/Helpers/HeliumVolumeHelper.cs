// ReSharper disable once CheckNamespace
namespace Helium.Dal.Core.Helpers;

/// <summary>
///     Object used when migrating / importing data.
/// </summary>
public class HeliumVolumeHelper
{
    /// <summary>
    /// Holds a volume id with its path while importing.
    /// </summary>
    public int Id { get; set; }
    public string Path { get; set; }
}
