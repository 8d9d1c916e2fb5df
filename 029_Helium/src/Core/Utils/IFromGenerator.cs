namespace Helium.Core.Utils;

/// <summary>
/// Builds the FROM clause (tables and joins) that a SQL expression over the library tables needs.
/// </summary>
public interface IFromGenerator
{
    /// <summary>
    /// Prepares the table graph; GenerateFromExpression may be called only after it.
    /// </summary>
    void Init(bool ignoreTblDetail = false);

    /// <summary>
    /// The FROM clause for the tables that expr and where refer to.
    /// </summary>
    string GenerateFromExpression(string expr, string where = "");
}
