/*
 * A mutable struct of column name and row number; default(CellInfo) has a null Column and Row 0.
 */
namespace Helium.App.Features.TagEditor;

public struct CellInfo
{
    public string Column;
    
    public int Row;
}
