/*
 * Holds query results as rows; NumberOfRows reads Rows.Count on each access.
 */
using System.Collections.Generic;

namespace NeonScripting.Models;

public class NeonDataReader
{
    public int NumberOfRows => Rows.Count;

    public List<NeonDataRow> Rows { get; set; } = new();
}
