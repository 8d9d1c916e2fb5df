namespace Helium.App.Models.Types;

/// <summary>
/// LabelDetailMapper (label detail mapper) table
/// </summary>
public class LabelDetailMapper
{
    /// <summary>
    /// detail id
    /// </summary>
    public int DetailId { get; set; }
    /// <summary>
    /// label id
    /// </summary>
    public int LabelId { get; set; }
}
