namespace Helium.App.Models.Types;

/// <summary>
/// GenreDetailMapper (genre detail mapper) table
/// </summary>
public class GenreDetailMapper
{
    /// <summary>
    /// genre id
    /// </summary>
    public int GenreId { get; set; }
    /// <summary>
    /// detail id
    /// </summary>
    public int DetailId { get; set; }
}


/// <summary>
/// Genre (genre) table
/// </summary> 
public class HeliumGenre
{
    /// <summary>
    /// Id of this object
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// Name of this object
    /// </summary>
    public required string Genre { get; set; }
    /// <summary>
    /// Id of the style for this object
    /// </summary>
    public int StyleId { get; set; }
}

/// <summary>
/// Style (style) table
/// </summary>
public class HeliumStyle
{
    /// <summary>
    /// Id of this object
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// Name of this object
    /// </summary>
    public required string Style { get; set; }

}
