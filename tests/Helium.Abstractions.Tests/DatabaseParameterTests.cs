/*
 * Checks the DatabaseParameter list extensions that build SQL for tbldetail. SetStringByKey finds
 * a parameter by key whatever its case, cuts the value to the parameter's size and marks the
 * parameter Include. GetUpdateStatement writes only the included parameters, while
 * GetInsertStatement writes every parameter except those in a skip list. Each test builds a fresh
 * list from Parameters, so values set in one test never reach another.
 */
using System.Collections.Generic;
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Tests;

/// <summary>
/// The tbldetail parameter list: values cut to the column size, and only the values marked Include
/// written by an update.
/// </summary>
public class DatabaseParameterTests
{
    private static List<DatabaseParameter> Parameters() => new List<DatabaseParameter>
    {
        new DatabaseParameter("@title", string.Empty, 5),
        new DatabaseParameter("@grouping", string.Empty, 0),
        new DatabaseParameter("@rating", 0, 0),
    };

    [Fact]
    public void Update_writes_only_included_values_cut_to_size()
    {
        var parameters = Parameters();
        // The upper-case key still finds @title.
        parameters.SetStringByKey("@TITLE", "Long title", true);
        parameters.SetStringByKey("@grouping", "Some grouping", true);
        // No Include flag is passed here, so @rating stays out of the update.
        parameters.SetIntByKey("@rating", 3);

        // "Long title" cut to size 5 gives "Long ", with its trailing space kept.
        Assert.Equal("Long ", parameters.ByKey("@title").Value);
        Assert.Equal("Some grouping", parameters.ByKey("@grouping").Value);
        Assert.False(parameters.ByKey("@rating").Include);

        var sql = parameters.GetUpdateStatement(42, DatabaseTypes.MySQL);
        Assert.Contains("title = @title,", sql);
        // For DatabaseTypes.MySQL the grouping column is backtick-quoted. It is the last column
        // set, so no comma follows @grouping.
        Assert.Contains("`grouping` = @grouping", sql);
        Assert.DoesNotContain("rating", sql);
        Assert.DoesNotContain("@grouping,", sql);
        // TrimEnd drops any line ending after the statement. The id 42 is written into the WHERE
        // clause as text.
        Assert.EndsWith("WHERE detail_id= 42;", sql.TrimEnd());

        // For DatabaseTypes.SQLite the same column is written without quotes.
        Assert.Contains(" grouping = @grouping", parameters.GetUpdateStatement(42, DatabaseTypes.SQLite));
    }

    [Fact]
    public void Insert_writes_every_value_but_the_skipped_ones()
    {
        // Include plays no part in an insert, so every parameter is written except the keys in the
        // skip list, here @rating.
        var sql = Parameters().GetInsertStatement(DatabaseTypes.SQLite, new[] { "@rating" });
        // Line breaks are flattened so the statement can be compared as a single line.
        var flat = sql.Replace("\r", "").Replace("\n", " ");

        Assert.Equal("INSERT INTO tbldetail ( title,  grouping) VALUES ( @title,  @grouping);", flat.Trim());
    }

    [Fact]
    public void Unknown_key_changes_nothing()
    {
        var parameters = Parameters();
        parameters.SetStringByKey("@missing", "x", true);

        Assert.Null(parameters.ByKey("@missing"));
        Assert.All(parameters, p => Assert.False(p.Include));
    }

    [Theory]
    [InlineData("Hello", 3, "Hel")]
    [InlineData("Hello", 0, "Hello")]
    [InlineData("Hi", 5, "Hi")]
    [InlineData(null, 5, null)]
    public void FixedString_cuts_to_the_size(string data, int size, string expected)
    {
        // Size 0 means no limit, a value shorter than the size comes back unchanged, and null
        // comes back as null.
        Assert.Equal(expected, DatabaseParameterExtensions.FixedString(data, size));
    }
}
