/*
 * Builds the FROM-clause text of a SQL query from the table names that appear in a filter
 * expression. GenerateFrom lowercases the expression plus any where text and collects each known
 * table name found as a substring. It then adds the tables those ones require, via
 * GetAutoMandatoryTables, and sorts the set by weight using CompareTableEntries. For two tables,
 * CheckForSingleMethods may emit a fixed LEFT JOIN text and end the call; for more,
 * CheckForMultiMethods may reorder the list in place for fixed table sets. Each remaining table is
 * then joined to the one before it on the bind fields, with per-pair overrides.
 */
namespace FromGenerator {
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Helium.Abstractions.Interfaces;

  public class FromGenerator {
    /// <summary>
    /// Static, so every instance reads the same weight map and each constructor call replaces it
    /// with identical contents; lower weights sort earlier in the join chain.
    /// </summary>
    private static Dictionary<string, int> _tableWeight = new Dictionary<string, int>();

    /// <summary>
    /// Matched as substrings of the lowercased expression, in this list order. A name that is a
    /// prefix of another is also found whenever the longer one appears: tblgenres inside
    /// tblgenrestyles, tbllabels inside tbllabels_x_detail.
    /// </summary>
    private readonly List<string> _knownTables;
    /// <summary>
    /// Maps a table to the tables that must be joined whenever it is present; tables missing as
    /// keys, such as tbllyrics and tblgenrestyles, pull in nothing.
    /// </summary>
    private readonly Dictionary<string, List<string>> _mandatoryTables;
    /// <summary>
    /// Default join column per table; every known table has an entry, so the lookups in the join
    /// loop find a key for any table that reaches it.
    /// </summary>
    private readonly Dictionary<string, string> _bindFields;
    private readonly IImLog _log;

    /// <summary>
    /// Comparison for List.Sort: ascending weight, so a table of weight 1 precedes one of weight 3.
    /// An unknown name is logged and compares equal to anything. Equal weights also return 0, and
    /// List.Sort is not stable, so tbllabels and tblgenres (both 1) have no guaranteed relative
    /// order.
    /// </summary>
    public int CompareTableEntries(string t1, string t2) {
      if (!_tableWeight.ContainsKey(t1)) {
        _log.Error("IllegalTable: " + t1);
        return 0;
      }
      if (!_tableWeight.ContainsKey(t2)) {
        _log.Error("IllegalTable: " + t2);
        return 0;
      }

      int weight1 = _tableWeight[t1];
      int weight2 = _tableWeight[t2];

      if (weight2 < weight1) {
        return 1;
      } else if (weight1 == weight2) {
        return 0;
      } else {
        return -1;
      }
    }

    /// <summary>
    /// Fills the known-table list, the shared weights, the mandatory-table map and the bind fields.
    /// With ignoreTblDetail true, tblalbums alone no longer pulls in tbldetail, so an expression
    /// naming only tblalbums yields a one-table FROM.
    /// </summary>
    public FromGenerator(IImLog log, bool ignoreTblDetail = false) {
      _log = log;

      _knownTables = new List<string>() {
        "tblalbumrating",
        "tblalbums",
        "tblartistrating",
        "tblartists",
        "tblartist_x_detail",
        "tbldetail",
        "tblrating",
        "tbllabels",
        "tbllabels_x_detail",
        "tblgenres",
        "tblgenre_x_detail",
        "tblhistory",
        "tblid",
        "tblalbumreview",
        "tbllyrics",
        "tblgenrestyles"
      };
      // Several tables share a weight: tblalbumrating and tblartistrating are 0, and the main
      // entity tables are 1. tbldetail at 3 follows the link tables at 2, so a chain like
      // tblartists, tblartist_x_detail, tbldetail falls out of the sort.
      _tableWeight = new Dictionary<string, int>();
      _tableWeight["tblalbumrating"] = 0;
      _tableWeight["tblalbums"] = 1;

      _tableWeight["tblartistrating"] = 0;
      _tableWeight["tblartists"] = 1;
      _tableWeight["tblartist_x_detail"] = 2;

      _tableWeight["tbldetail"] = 3;
      _tableWeight["tblrating"] = 1;

      _tableWeight["tbllabels"] = 1;
      _tableWeight["tbllabels_x_detail"] = 2;

      _tableWeight["tblgenres"] = 1;
      _tableWeight["tblgenre_x_detail"] = 2;
      
      _tableWeight["tblhistory"] = 4;

      _tableWeight["tblid"] = 5;
      _tableWeight["tblalbumreview"] = 6;
      _tableWeight["tbllyrics"] = 7;
      _tableWeight["tblgenrestyles"] = 8;

      // combined tables: all these tables need us to add additional
      // ones e.g. twotable queries will need a third one; threetable need 4...
      _mandatoryTables = new Dictionary<string, List<string>>();
      _mandatoryTables["tblalbumrating"] = new List<string>() { "tblalbums", "tbldetail" };
      if (!ignoreTblDetail) {
        _mandatoryTables["tblalbums"] = new List<string>() { "tbldetail" };
      }
      _mandatoryTables["tblartistrating"] = new List<string>() { "tblartists", "tblartist_x_detail", "tbldetail" };
      _mandatoryTables["tblartists"] = new List<string>() { "tblartist_x_detail", "tbldetail" };
      // A key with no requirements, so naming tbldetail adds nothing.
      _mandatoryTables["tbldetail"] = new List<string>();
      _mandatoryTables["tblrating"] = new List<string>() { "tbldetail" };
      _mandatoryTables["tbllabels"] = new List<string>() { "tbllabels_x_detail", "tbldetail" };
      _mandatoryTables["tblgenres"] = new List<string>() { "tblgenre_x_detail", "tbldetail" };
      _mandatoryTables["tblhistory"] = new List<string>() { "tbldetail" };

      _mandatoryTables["tblid"] = new List<string>() { "tbldetail" };
      _mandatoryTables["tblalbumreview"] = new List<string>() { "tbldetail" };

      // bind fields: one table requires us to bind a field onto something else to 
      // make the following join potentially work
      _bindFields = new Dictionary<string, string>();
      _bindFields["tblalbumrating"] = "album_id";
      _bindFields["tblalbums"] = "album_id";
      _bindFields["tblartistrating"] = "artist_id";
      _bindFields["tblartists"] = "artist_id";
      _bindFields["tblartist_x_detail"] = "artist_id";
      _bindFields["tbldetail"] = "detail_id";
      _bindFields["tblrating"] = "detail_id";
      _bindFields["tbllabels"] = "label_id";
      _bindFields["tbllabels_x_detail"] = "label_id";
      _bindFields["tblgenres"] = "genre_id";
      _bindFields["tblgenre_x_detail"] = "genre_id";
      _bindFields["tblhistory"] = "detail_id";

      _bindFields["tblid"] = "referenceId";
      _bindFields["tblalbumreview"] = "album_id";
      _bindFields["tbllyrics"] = "detail_id";
      _bindFields["tblgenrestyles"] = "genre_style_id";
    }

    /// <summary>
    /// Collects, without duplicates, the requirements of each explicit table that is a key of
    /// _mandatoryTables. They are read one level deep: tables added here are not checked for their
    /// own requirements. The result is merged and sorted later, so its order does not set the join
    /// order. Example: [tblartistrating] gives [tblartists, tblartist_x_detail, tbldetail].
    /// </summary>
    private List<string> GetAutoMandatoryTables(List<string> explicitTables) {
      // find mandatory tables that were not added automatically
      var additionalTables = new List<string>();
      foreach (var tblName in _mandatoryTables.Keys) {
        if (!explicitTables.Contains(tblName)) continue;
        foreach (var mandatoryTable in _mandatoryTables[tblName]) {
          if (!additionalTables.Contains(mandatoryTable)) additionalTables.Add(mandatoryTable);
        }
      }

      return additionalTables;
    }

    /// <summary>
    /// Only for the pair tbldetail and tblhistory does this emit a ready LEFT JOIN of tblhistory
    /// onto tbldetail by detail_id and return true. All the listed fragments must appear in the
    /// original-case text: the null lastplayed test, a tblhistory.user_id comparison, one of the
    /// two date forms and a "&lt;= '" comparison. Otherwise it writes nothing and returns false.
    /// </summary>
    private bool CheckForSingleMethods(List<string> allTables, StringBuilder sb, string expr) {
      if (allTables.Contains("tbldetail") && allTables.Contains("tblhistory")) {
        if (expr.Contains("(tbldetail.lastplayed is null)") && expr.Contains("(tblhistory.user_id=")) {
          if (expr.Contains("DATE(tblhistory.playeddate)") || expr.Contains("ltrim(str(DATEPART(year,")) {
            if (expr.Contains("<= '")) {
              sb.AppendLine("tbldetail ");
              sb.AppendLine("LEFT JOIN tblhistory ON ");
              sb.AppendLine("tblhistory.detail_id = tbldetail.detail_id ");
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Rewrites allTables in place to a fixed order when its count and members match a listed set,
    /// so each table joins a neighbour it shares a column with; unmatched lists keep their sorted
    /// order. userExpr, which is the expression without the where text, is used only by the
    /// three-table rating case.
    /// </summary>
    private void CheckForMultiMethods(List<string> allTables, string userExpr, string @where) {
      #region single patches
      // Example: tblalbums, tbldetail and tblrating, with where "tblalbums.x=1" and a user
      // expression not naming tblalbums, become tbldetail, tblrating, tblalbums. If neither
      // condition holds, the sorted order stays.
      if (allTables.Count == 3) {
        if (allTables.Contains("tblalbums") && allTables.Contains("tblalbumreview") && allTables.Contains("tbldetail")) {
          allTables.Clear();
          allTables.Add("tbldetail");
          allTables.Add("tblalbums");
          allTables.Add("tblalbumreview");
        } else if (allTables.Contains("tblalbums") && allTables.Contains("tbldetail") && allTables.Contains("tblrating")) {
          // Reordered when tblalbums appears in the where clause or in the user's own expression,
          // so the join reaches tblalbums through tbldetail.
          if ((!string.IsNullOrEmpty(@where) && @where.ToLowerInvariant().Contains("tblalbums.") && !userExpr.Contains("tblalbums")) ||
            userExpr.ToLowerInvariant().Contains("tblalbums")) {
            allTables.Clear();
            allTables.Add("tbldetail");
            allTables.Add("tblrating");
            allTables.Add("tblalbums");
          }
        }
      }

      // Within each count the listed sets differ, and each names as many tables as the list holds,
      // so at most one block can match even where the checks are separate ifs.
      if (allTables.Count == 4) {
        if (allTables.Contains("tblalbums") && allTables.Contains("tblartists") && allTables.Contains("tbldetail") && allTables.Contains("tblartist_x_detail")) {
          allTables.Clear();
          allTables.Add("tblartists");
          allTables.Add("tblartist_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tblalbums");
        }

        if (allTables.Contains("tblrating") && allTables.Contains("tblgenres") && allTables.Contains("tbldetail") && allTables.Contains("tblgenre_x_detail")) {
          allTables.Clear();
          allTables.Add("tblrating");
          allTables.Add("tbldetail");
          allTables.Add("tblgenre_x_detail");
          allTables.Add("tblgenres");
        }
      } else if (allTables.Count == 5) {
        if (allTables.Contains("tblartists") && allTables.Contains("tblgenres") &&
          allTables.Contains("tblartist_x_detail") && allTables.Contains("tblgenre_x_detail") &&
          allTables.Contains("tbldetail")) {
          allTables.Clear();
          allTables.Add("tblartists");
          allTables.Add("tblartist_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tblgenre_x_detail");
          allTables.Add("tblgenres");
        } else if (allTables.Contains("tblartists") && allTables.Contains("tbllabels") &&
          allTables.Contains("tblartist_x_detail") && allTables.Contains("tbllabels_x_detail") &&
          allTables.Contains("tbldetail")) {
          allTables.Clear();
          allTables.Add("tblartists");
          allTables.Add("tblartist_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tbllabels_x_detail");
          allTables.Add("tbllabels");
        } else if (allTables.Contains("tblalbumrating") && allTables.Contains("tblgenres") &&
          allTables.Contains("tblalbums") &&
          allTables.Contains("tblgenre_x_detail") && allTables.Contains("tbldetail")) {
          allTables.Clear();
          allTables.Add("tblgenres");
          allTables.Add("tblgenre_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tblalbums");
          allTables.Add("tblalbumrating");
        } else if (allTables.Contains("tblalbumrating") && allTables.Contains("tbllabels") &&
          allTables.Contains("tblalbums") &&
          allTables.Contains("tbllabels_x_detail") && allTables.Contains("tbldetail")) {
          allTables.Clear();
          allTables.Add("tbllabels");
          allTables.Add("tbllabels_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tblalbums");
          allTables.Add("tblalbumrating");
        }
      } else if (allTables.Count == 6) {
        // for tables that have tblDetail and another type of data
        // entity - group by artist metadata
        if (allTables.Contains("tblalbums") && allTables.Contains("tblartists") &&
          allTables.Contains("tblgenres") && 
          allTables.Contains("tblartist_x_detail") && allTables.Contains("tblgenre_x_detail") &&
          allTables.Contains("tbldetail")) {
          allTables.Clear();
          allTables.Add("tblartists");
          allTables.Add("tblartist_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tblgenre_x_detail");
          allTables.Add("tblgenres");
          allTables.Add("tblalbums");
        }

        if (allTables.Contains("tblartists") && allTables.Contains("tblartist_x_detail") && allTables.Contains("tbldetail") &&
          allTables.Contains("tblgenres") && allTables.Contains("tblgenre_x_detail") && allTables.Contains("tblrating")) {
          allTables.Clear();
          allTables.Add("tblartists");
          allTables.Add("tblartist_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tblgenre_x_detail");
          allTables.Add("tblgenres");
          allTables.Add("tblrating");
        }

        if (allTables.Contains("tblartists") && allTables.Contains("tblartist_x_detail") && allTables.Contains("tbldetail") &&
          allTables.Contains("tbllabels") && allTables.Contains("tbllabels_x_detail") && allTables.Contains("tblalbums")) {
          allTables.Clear();
          allTables.Add("tblartists");
          allTables.Add("tblartist_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tbllabels_x_detail");
          allTables.Add("tbllabels");
          allTables.Add("tblalbums");
        }

        if (allTables.Contains("tblalbumrating") && allTables.Contains("tblgenres") && allTables.Contains("tblalbums") &&
          allTables.Contains("tblgenre_x_detail") && allTables.Contains("tbldetail") && allTables.Contains("tblhistory")) {
          allTables.Clear();
          allTables.Add("tblgenres");
          allTables.Add("tblgenre_x_detail");
          allTables.Add("tbldetail");
          allTables.Add("tblhistory");
          allTables.Add("tblalbums");
          allTables.Add("tblalbumrating");
        }
      }
      #endregion
    }
    /// <summary>
    /// Generates the query from tables...
    /// </summary>
    /// <returns>The from.</returns>
    public string GenerateFrom(string expr, string @where = "") {
      // userExpr keeps the text without the where part for CheckForMultiMethods, while expr gains
      // the where part so that tables named only there are still found.
      var userExpr = expr;
      // we must do the string concat here instead of members
      // because the expr string might potentially have not all items we want...
      if (!String.IsNullOrEmpty(@where)) expr += " " + @where;

      // Tested on the original-case text before lowercasing, so only this exact spelling switches
      // every join in the chain from INNER JOIN to LEFT JOIN.
      var hasRightJoin = expr.Contains("(tblDetail.Detail_ID NOT IN ( SELECT tblID.ReferenceID FROM tblID WHERE IDType=1 ))");

      var sb = new StringBuilder();
      // we want a lower invariant expression since we use lowercase tablenames
      var expression = expr.ToLowerInvariant();

      var expressionTables = new List<string>();
      

      // Example: "tblalbums.title like 'a%'" finds only tblalbums; with tbldetail mandatory, the
      // sorted list becomes tblalbums (weight 1), tbldetail (weight 3).
      foreach (var knownTable in _knownTables) {
        if (expression.Contains(knownTable)) expressionTables.Add(knownTable);
      }

      var additionalTables = GetAutoMandatoryTables(expressionTables);
      var allTables = new List<string>();
      allTables.AddRange(expressionTables);
      // Mandatory tables are appended after the explicit ones without duplicates; the sort that
      // follows sets the final order.
      foreach (var tableEntry in additionalTables) {
        if (!allTables.Contains(tableEntry)) allTables.Add(tableEntry);
      }

      // sort tables
      allTables.Sort(new System.Comparison<string>(CompareTableEntries));

      // check for explicit whole methods ;-)
      if (allTables.Count == 2) {
        // When this returns false, nothing has been written, so sb is still empty for the loop
        // below. A single table skips both checks and becomes the whole FROM text.
        if (CheckForSingleMethods(allTables, sb, expr)) return sb.ToString();
      } else if (allTables.Count > 2) {
        CheckForMultiMethods(allTables, userExpr, @where);
      }

      // now build the from clause
      var cnt = 0;
      // The first table is the main table, and each later one joins on a column of the table just
      // before it, so the list order is the join chain.
      foreach (var tableEntry in allTables) {
        if (cnt == 0) { // main table
          sb.AppendLine(tableEntry);
        } else {
          var targetTable = allTables[cnt - 1];
          var sourceTable = tableEntry;

          // Both lookups use the table names before the overrides. The branches below replace a
          // field, or for some pairs the target table itself. Example: tbldetail after tblalbums
          // gives "INNER JOIN tbldetail ON tbldetail.album_id=tblalbums.album_id".
          var targetField = _bindFields[targetTable];
          var sourceField = _bindFields[tableEntry];

          // now some joins need a special binding field
          if (sourceTable == "tbldetail" && targetTable == "tblartist_x_detail") {
            targetField = "detail_id";
          } else if (sourceTable == "tbldetail" && targetTable == "tbllabels_x_detail") {
            targetField = "detail_id";
          } else if (sourceTable == "tbldetail" && targetTable == "tblgenre_x_detail") {
            targetField = "detail_id";
          } else if (sourceTable == "tblgenre_x_detail" && targetTable == "tbldetail") {
            targetField = "detail_id";
            sourceField = "detail_id";
          } else if (sourceTable == "tblalbums" && targetTable == "tbldetail") {
            targetField = "album_id";
          } else if (sourceTable == "tbldetail" && targetTable == "tblalbums") {
            targetField = "album_id";
            sourceField = "album_id";
          } else if (sourceTable == "tblalbums" && targetTable == "tblgenres") {
            // For these pairs the ON clause names tbldetail instead of the previous table in the
            // list, joining the source on tbldetail's album_id or detail_id.
            targetTable = "tbldetail";
            targetField = "album_id";
          } else if (sourceTable == "tblalbums" && targetTable == "tblrating") {
            targetTable = "tbldetail";
            targetField = "album_id";
          } else if (sourceTable == "tblrating" && targetTable == "tblgenres") {
            targetTable = "tbldetail";
            targetField = "detail_id";
          } else if (sourceTable == "tbllabels_x_detail" && targetTable == "tbldetail") {
            sourceField = "detail_id";
          } else if (sourceTable == "tblalbums" && targetTable == "tbllabels") {
            targetTable = "tbldetail";
            targetField = "album_id";
          } else if (sourceTable == "tblalbums" && targetTable == "tblhistory") {
            targetTable = "tbldetail";
            targetField = "album_id";
          }
          // Target side and source side; the join text puts the source side first.
          var queryPart = String.Format("{0}.{1}", targetTable, targetField);
          var queryPart2 = String.Format("{0}.{1}", sourceTable, sourceField);


          // These checks see targetTable after the remapping above. For tblgenrestyles after
          // tbldetail, the target side names tblgenres.genre_style_id rather than a tbldetail
          // column.
          if (sourceTable == "tblalbumreview" && targetTable == "tbldetail") {
            queryPart2 = "tblalbumreview.album_id";
            queryPart = "tbldetail.album_id";
          } else if (sourceTable == "tblgenrestyles" && targetTable == "tbldetail") {
            queryPart = "tblgenres.genre_style_id";
          }

          string s;
          if (hasRightJoin) {
            s = String.Format("LEFT JOIN {0} ON {1}={2}", sourceTable, queryPart2, queryPart);
          } else {
            s = String.Format("INNER JOIN {0} ON {1}={2}", sourceTable, queryPart2, queryPart);
          }
          sb.AppendLine(s);
        }
        ++cnt;
      }

      // One table name or join per line, each ending with the newline AppendLine adds.
      return sb.ToString();
    }

  }
}
