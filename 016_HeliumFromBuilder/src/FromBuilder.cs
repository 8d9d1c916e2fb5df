using System.Text;
using System.Text.RegularExpressions;
using Helium.Core.Utils;

namespace Helium.FromBuilder;

/// <summary>
/// Represents a table definition, including its primary key and foreign keys.
/// foreignKeys: key = columnName in this table, value = "ParentTable.ParentColumn"
/// </summary>
public class TableDefinition(
    string tableName,
    string primaryKey,
    Dictionary<string, string>? foreignKeys = null)
{
    public string TableName { get; } = tableName;
    public string PrimaryKey { get; } = primaryKey;

    /// <summary>
    /// e.g. { "album_id" -> "tblalbums.album_id" } means
    /// this table has a column "album_id" that references tblalbums.album_id.
    /// </summary>
    public Dictionary<string, string> ForeignKeys { get; } = foreignKeys ?? new Dictionary<string, string>();
}

/// <summary>
/// Represents a direct relationship discovered from the FK definitions.
/// ChildTable/ChildColumn => ParentTable/ParentColumn (i.e. the FK).
/// </summary>
public class TableRelationship
{
    public required string ChildTable { get; set; }
    public required string ChildColumn { get; set; }
    public required string ParentTable { get; set; }
    public required string ParentColumn { get; set; }
}

/// <summary>
/// Demonstrates how to:
/// 1) Extract table references from a raw SQL-like expression
/// 2) Build an initial FROM/JOIN in-order traversal with BFS (dijkstra-like)
/// 3) Produce an SQL FROM clause with INNER JOINs up to the needed tables
/// </summary>
public class FromBuilder : IFromGenerator
{
    public void Init(bool ignoreTblDetail = false)
    {
    }

    /// <summary>
    /// Returns a FROM clause starting at the first table referenced, joining every other referenced
    /// table along key paths. Throws when a table cannot be reached through TableSchema.Tables.
    /// </summary>
    public string GenerateFromExpression(string clause, string where = "")
    {
        // Gather all references from both clause and where
        List<string> foundReferences = ExtractReferences(clause + " " + where);

        // If we find "tblhistory.playeddate", we’ll use a LEFT JOIN for that table:
        bool needsLeftJoinOnHistory =
            foundReferences.Contains("tblhistory.playeddate", StringComparer.OrdinalIgnoreCase);

        // Distinct table names
        List<string> distinctTables = foundReferences
            .Select(r => r.Split('.')[0])
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // Edge case: no tables
        if (distinctTables.Count == 0)
        {
            // Callers get this marker text instead of an empty string when nothing qualified a
            // column.
            return "// no tables found";
        }

        if (distinctTables.Count == 1)
        {
            // A single table needs no join lookup, so it is returned even if it is absent from
            // TableSchema.Tables.
            return distinctTables[0];
        }
        
        // Build the full set of relationships from the FK definitions
        var allRels = BuildAllRelationships(TableSchema.Tables);

        // Build an adjacency graph of Tables
        var graph = BuildAdjacency(allRels, new HashSet<string>(distinctTables));

        // Start with the first table in FROM
        var startTable = distinctTables[0];

        // Keep track of which tables got added with INNER JOIN
        var joinParts = new List<string>();
        // The joined set grows as paths are added, and later goals may attach to any table already
        // in it.
        var visitedSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { startTable };

        // BFS from startTable => goal for each needed table
        for (int i = 1; i < distinctTables.Count; i++)
        {
            var goalTable = distinctTables[i];
            // An earlier path may already have passed through this table, so it is joined once
            // only.
            if (visitedSet.Contains(goalTable))
                continue;

            // For each needed table, see if there's a path from ANY visited table.
            List<string> path = new();
            // Iteration order of a HashSet is unspecified, so which joined table anchors the path
            // can vary between runs when several reach the goal.
            foreach (var visitedTable in visitedSet)
            {
                path = FindPathBfs(visitedTable, goalTable, graph);
                if (path.Count > 0)
                    break;
            }

            // Path is never null here; an empty path means the goal is unreachable from every
            // joined table.
            if (path is null || path.Count == 0)
            {
                throw new Exception($"No path found from {goalTable} to the connected set " +
                                    $"[{string.Join(", ", visitedSet)}].");
            }

            // For each consecutive pair in path, figure out the actual FK relationship
            for (int p = 0; p < path.Count - 1; p++)
            {
                var aTable = path[p];
                var nextTable = path[p + 1];

                // Find the FK relationship between them
                var rel = FindRelationship(aTable, nextTable, allRels);
                if (rel is null)
                {
                    throw new Exception($"No known relationship between {aTable} and {nextTable}...");
                }

                // Decide which table is "child" vs "parent" for the join
                bool aIsChild = rel.ChildTable != null && rel.ChildTable.Equals(aTable, StringComparison.OrdinalIgnoreCase);
                // These names mean "already-joined side" (parentTableName/parentColumn) and "side
                // being added" (currentTable/currentColumn). They are not FK parent and child.
                var parentTableName = aIsChild ? rel.ChildTable : rel.ParentTable;
                var parentColumn = aIsChild ? rel.ChildColumn : rel.ParentColumn;
                var currentTable = aIsChild ? rel.ParentTable : rel.ChildTable;
                var currentColumn = aIsChild ? rel.ParentColumn : rel.ChildColumn;

                // If the nextTable wasn't visited, add a join
                if (currentTable != null && !visitedSet.Contains(currentTable))
                {
                    // Decide INNER vs LEFT
                    string joinType = "INNER JOIN";
                    
                    // Only history turns LEFT, and only when playeddate is referenced. Tables
                    // joined after it along the same path stay INNER.
                    if (needsLeftJoinOnHistory && currentTable.Equals("tblhistory", StringComparison.OrdinalIgnoreCase))
                        joinType = "LEFT JOIN";
                    
                    var joinStmt = $"{joinType} {currentTable} ON {parentTableName}.{parentColumn} = {currentTable}.{currentColumn}";
                    joinParts.Add(joinStmt);
                    visitedSet.Add(currentTable);
                }
            }
        }
        
        // Finally, produce the FROM portion
        // e.g. "tblhistory INNER JOIN tblalbums ON ..."
        var sb = new StringBuilder();
        sb.Append(startTable);
        foreach (var join in joinParts)
        {
            sb.Append(' ').Append(join);
        }

        return sb.ToString();
    }

    //----------------------------------------------------------------
    // A) Detect references like t.column within an expression
    //----------------------------------------------------------------
    private static List<string> ExtractReferences(string input)
    {
        // Find single-quoted substrings so we can skip them
        input = Regex.Replace(input, @"N?'[^']*'", string.Empty);
        // Unlike ColumnReferenceExtractor, the table part cannot start with a digit, so decimals
        // like 1.5 are not taken as references.
        var regex = new Regex(@"([A-Za-z_][A-Za-z0-9_]*)\.([A-Za-z0-9_]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        MatchCollection matches = regex.Matches(input);

        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (Match m in matches)
        {
            var tbl = m.Groups[1].Value;
            var col = m.Groups[2].Value;
            set.Add(tbl + "." + col);
        }
        return set.ToList();
    }

    //----------------------------------------------------------------
    // B) Build all TableRelationships from TableDefinition FKs
    //----------------------------------------------------------------
    private static List<TableRelationship> BuildAllRelationships(Dictionary<string, TableDefinition> tableDefs)
    {
        var results = new List<TableRelationship>();

        // For each table def
        foreach (var kvp in tableDefs)
        {
            string childTableName = kvp.Key;
            TableDefinition def = kvp.Value;

            // For each FK in this table
            foreach (var fk in def.ForeignKeys)
            {
                // fk.Key = localColumnName
                // fk.Value = "ParentTable.ParentColumn"
                var parentData = fk.Value.Split('.');
                // e.g. "tblalbums" . "album_id"
                if (parentData.Length == 2)
                {
                    var parentTable = parentData[0];
                    var parentColumn = parentData[1];

                    // We store a direct FK relationship
                    results.Add(new TableRelationship
                    {
                        ChildTable = childTableName,
                        ChildColumn = fk.Key,
                        ParentTable = parentTable,
                        ParentColumn = parentColumn
                    });
                }
            }
        }

        return results;
    }

    //----------------------------------------------------------------
    // C) Build adjacency from neededTables. We also prioritize them.
    //----------------------------------------------------------------
    private static Dictionary<string, List<string>> BuildAdjacency(List<TableRelationship> relationships,
        HashSet<string> neededTables)
    {
        // Case-insensitive keys so that edges for the same table merge regardless of spelling.
        var adjacency = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        // Add bi-directional edges from each relationship
        foreach (var r in relationships)
        {
            AddEdge(r.ChildTable, r.ParentTable);
            AddEdge(r.ParentTable, r.ChildTable);
        }

        // Sort adjacency so that needed tables come first
        var sortedAdjacency = new Dictionary<string, List<string>>(adjacency.Comparer);
        // Neighbour lists are sorted in place and the same list objects are reused in the new
        // dictionary.
        foreach (var kvp in adjacency)
        {
            var neighbors = kvp.Value;
            neighbors.Sort((a, b) =>
            {
                bool aNeeded = neededTables.Contains(a);
                bool bNeeded = neededTables.Contains(b);

                if (aNeeded && !bNeeded)
                    return -1;
                if (!aNeeded && bNeeded)
                    return 1;
                return StringComparer.OrdinalIgnoreCase.Compare(a, b);
            });
            sortedAdjacency[kvp.Key] = neighbors;
        }

        return sortedAdjacency;

        void AddEdge(string from, string to)
        {
            if (!adjacency.ContainsKey(from))
                adjacency[from] = new List<string>();
            // Two FKs between the same pair of tables still give a single edge; FindRelationship
            // then picks the first relationship listed.
            if (!adjacency[from].Contains(to))
                adjacency[from].Add(to);
        }
    }

    //----------------------------------------------------------------
    // D) BFS (dijkstra-like) from start to goal
    //----------------------------------------------------------------
    private static List<string> FindPathBfs(string start, string goal, Dictionary<string, List<string>> adjacency)
    {
        // One-element path; the join loop then has no pairs to process.
        if (string.Equals(start, goal, StringComparison.OrdinalIgnoreCase))
        {
            return [start]; // trivial path
        }

        var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var queue = new Queue<string>();
        var parents = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);

        queue.Enqueue(start);
        visited.Add(start);

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            if (string.Equals(current, goal, StringComparison.OrdinalIgnoreCase))
            {
                return ReconstructPath(parents, start, goal);
            }

            if (adjacency.TryGetValue(current, out var neighbors))
            {
                foreach (var neighbor in neighbors)
                {
                    // Marked visited when enqueued, not when dequeued, so each table is queued at
                    // most once and the first path found is shortest by hop count.
                    if (visited.Add(neighbor))
                    {
                        parents[neighbor] = current;
                        queue.Enqueue(neighbor);
                    }
                }
            }
        }

        return []; // no path
    }

    private static List<string> ReconstructPath(Dictionary<string, string?> parents, string start, string goal)
    {
        var path = new List<string>();
        var node = goal;
        // Every node except start got a parent when queued, so this walk always ends at start.
        while (!string.Equals(node, start, StringComparison.OrdinalIgnoreCase))
        {
            path.Add(node);
            node = parents[node]!;
        }
        path.Add(start);
        path.Reverse();
        return path;
    }

    //----------------------------------------------------------------
    // Helper to find the FK relationship between two adjacent tables
    //----------------------------------------------------------------
    private static TableRelationship? FindRelationship(string tableA, string tableB, List<TableRelationship> rels)
    {
        // Matches either direction and returns the first relationship in schema order when several
        // exist for the pair.
        return rels.FirstOrDefault(r =>
            (r.ChildTable.Equals(tableA, StringComparison.OrdinalIgnoreCase) &&
             r.ParentTable.Equals(tableB, StringComparison.OrdinalIgnoreCase))
            ||
            (r.ChildTable.Equals(tableB, StringComparison.OrdinalIgnoreCase) &&
             r.ParentTable.Equals(tableA, StringComparison.OrdinalIgnoreCase))
        );
    }
}
