/*
 * One result row of untyped fields; FieldCount reads Fields.Count on each access.
 */
using System.Collections.Generic;

namespace NeonScripting.Models;

public class NeonDataRow
{
    public int FieldCount => Fields.Count;

    public List<object> Fields { get; set; } = new();
}
