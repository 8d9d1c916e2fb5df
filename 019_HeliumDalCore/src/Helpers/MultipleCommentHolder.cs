// ReSharper disable once CheckNamespace
namespace Helium.Dal.Core.Helpers;

/// <summary>
///     Object used when migrating / importing data.
/// </summary>
public class MultipleCommentHolder
{
    /// <summary>
    /// Pairs a comment description and content with the detail row id.
    /// </summary>
    public int DetailId { get; set; }
    public string Desc { get; set; }
    public string Cont { get; set; }
}
