/*
 * Builds the FROM clause of an SQL query from the text of its conditions. It finds which known
 * table names appear in the text, adds the tables needed to reach them, orders the tables, and
 * chains them with INNER JOIN or LEFT JOIN clauses on id columns. The constructor runs Init with
 * default settings. Calling Init again with ignoreTblDetail true rebuilds the dependency map
 * without the album-to-detail link. CompareTableEntries gives a default order from a fixed weight
 * table. Fixed lists for exact table sets then override that order, and pair-specific column rules
 * shape each ON clause. GeneralHelper is a separate counting helper.
 */
using Helium.Abstractions.Interfaces;using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Helium.Core.Utils
{
    public class FromGenerator : IFromGenerator
    {
        /// <summary>
        /// Maps a table found in the expression to the tables that must also be joined with it.
        /// Each Init call builds a new map.
        /// </summary>
        private Dictionary<string, List<string>> _mandatoryTables;
        private readonly IImLog _log;

        public FromGenerator(IImLog log)
        {
            _log = log;
            // Init runs last, so the logger is already set and GenerateFromExpression can be
            // called right after construction.
            Init();
        }

        /// <summary>
        /// Tables are found by case-insensitive substring search, so "tbllabels_x_detail" in an
        /// expression also reports "tbllabels", and "tblgenrestyles" also reports "tblgenres".
        /// tblvolume_x_detail is not listed here; it enters only as a dependency.
        /// </summary>
        private readonly List<string> _knownTables = new List<string>
        {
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
            "tblgenrestyles",
            "tblcountries",
            "tblvolumes",
            "tblentries",
            "tblplaylists",
        };

        /// <summary>
        /// Comparison for List.Sort in which lower weight sorts first, so tblalbums (1) comes
        /// before tbldetail (3), which comes before tblhistory (4). An unknown table is logged and
        /// compares equal to anything. List.Sort is not stable, so tables of equal weight have no
        /// fixed order.
        /// </summary>
        public int CompareTableEntries(string t1, string t2)
        {
            if (!_tableWeight.ContainsKey(t1))
            {
                _log.Error("IllegalTable: " + t1);
                return 0;
            }

            if (!_tableWeight.ContainsKey(t2))
            {
                _log.Error("IllegalTable: " + t2);
                return 0;
            }

            var weight1 = _tableWeight[t1];
            var weight2 = _tableWeight[t2];

            if (weight2 < weight1) return 1;
            if (weight1 == weight2) return 0;
            return -1;
        }

        /// <summary>
        /// Default join column of each table, used on both sides of a join unless a table pair
        /// overrides it below. Every table that reaches the join loop is looked up here, and a
        /// missing one throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> _bindFields = new Dictionary<string, string>
        {
            {"tblalbumrating", "album_id"},
            {"tblalbums", "album_id"},
            {"tblartistrating", "artist_id"},
            {"tblartists", "artist_id"},
            {"tblartist_x_detail", "artist_id"},
            {"tbldetail", "detail_id"},
            {"tblrating", "detail_id"},
            {"tbllabels", "label_id"},
            {"tbllabels_x_detail", "label_id"},
            {"tblgenres", "genre_id"},
            {"tblgenre_x_detail", "genre_id"},
            {"tblhistory", "detail_id"},
            {"tblid", "referenceId"},
            {"tblalbumreview", "album_id"},
            {"tbllyrics", "detail_id"},
            {"tblgenrestyles","genre_style_id"},
            {"tblcountries","country_id"},
            {"tblvolumes","volume_id"},
            {"tblvolume_x_detail","detail_id"},
            {"tblplaylists","playlist_id"},
            {"tblentries","entry_id"}
        };

        /// <summary>
        /// Sort key for the default join order. It is static, so all instances share it, and
        /// weight-0 tables such as tblalbumrating, tblcountries and tblvolumes come first.
        /// </summary>
        private static Dictionary<string, int> _tableWeight = new Dictionary<string, int>
        {
            {"tblalbumrating", 0},
            {"tblalbums", 1},
            {"tblartistrating", 0},
            {"tblcountries", 0},
            {"tblvolumes", 0},
            {"tblartists", 1},
            {"tblartist_x_detail", 2},
            {"tblvolume_x_detail", 2},
            {"tbldetail", 3},
            {"tblrating", 1},
            {"tbllabels", 1},
            {"tbllabels_x_detail", 2},
            {"tblgenres", 1},
            {"tblgenre_x_detail", 2},
            {"tblhistory", 4},
            {"tblid", 5},
            {"tblalbumreview", 6},
            {"tbllyrics", 7},
            {"tblgenrestyles", 8},
            {"tblentries",2 },
            {"tblplaylists",2 },
        };

        /// <summary>
        /// Set by Init; GenerateFromExpression throws while it is false.
        /// </summary>
        private bool IsInitiated { get; set; }

        /// <summary>
        /// Rebuilds the dependency map from scratch. With ignoreTblDetail true, tblalbums alone no
        /// longer pulls in tbldetail, so an expression naming only tblalbums gives a FROM clause of
        /// that table alone. tblalbumrating still depends on tbldetail.
        /// </summary>
        public void Init(bool ignoreTblDetail = false)
        {
            IsInitiated = true;

            _mandatoryTables = new Dictionary<string, List<string>>();
            _mandatoryTables.Add("tblalbumrating", new List<string>
            {
                "tblalbums",
                "tbldetail"
            });
            if (!ignoreTblDetail)
            {
                _mandatoryTables.Add("tblalbums", new List<string>
                {
                    "tbldetail"
                });
            }
            _mandatoryTables.Add("tblartistrating", new List<string>
            {
                "tblartists",
                "tblartist_x_detail",
                "tbldetail"
            });
            _mandatoryTables.Add("tblartists", new List<string>
            {
                "tblartist_x_detail",
                "tbldetail"
            });
            _mandatoryTables.Add("tbldetail", new List<string>());
            _mandatoryTables.Add("tblrating", new List<string>
            {
                "tbldetail"
            });
            _mandatoryTables.Add("tbllabels", new List<string>
            {
                "tbllabels_x_detail",
                "tbldetail"
            });
            _mandatoryTables.Add("tblgenres", new List<string>
            {
                "tblgenre_x_detail",
                "tbldetail"
            });
            _mandatoryTables.Add("tblhistory", new List<string>
            {
                "tbldetail"
            });
            _mandatoryTables.Add("tblid", new List<string>
            {
                "tbldetail"
            });
            _mandatoryTables.Add("tblalbumreview", new List<string>
            {
                "tbldetail"
            });
            _mandatoryTables.Add("tblcountries", new List<string>
            {
                "tblartists",
                "tblartist_x_detail",
                "tbldetail"
            });
            _mandatoryTables.Add("tblvolumes", new List<string>
            {
                "tblvolumes",
                "tblvolume_x_detail",
                "tbldetail"
            });
            _mandatoryTables.Add("tblentries", new List<string>
            {
                "tblentries",
                "tbldetail"
            });
            _mandatoryTables.Add("tblplaylists", new List<string>
            {
                "tblentries",
                "tbldetail"
            });

        }

        /// <summary>
        /// Returns the clause text without the FROM keyword, one line per table. The first table
        /// stands alone, and every later table is joined to the one before it. An expression naming
        /// only tblrating adds tbldetail and sorts to tblrating (1), tbldetail (3). That gives
        /// "tblrating" and then "INNER JOIN tbldetail ON tbldetail.detail_id=tblrating.detail_id".
        /// </summary>
        public string GenerateFromExpression(string expr, string where = "")
        {
            if (!IsInitiated)
                throw new System.Exception("FromGenerator not initiated");

            // source keeps the expression without the where text. Table detection and most special
            // cases search the combined text, while the tblrating/tblalbums case also checks
            // source on its own.
            var source = expr;
            if (!string.IsNullOrEmpty(where))
                expr += " " + where;

            // This exact, case-sensitive condition text switches every join in the chain to LEFT
            // JOIN. The tbldetail/tblhistory shortcut below returns before the flag is used.
            var hasLeftJoin = expr.Contains("(tblDetail.Detail_ID NOT IN ( SELECT tblid.ReferenceID FROM tblid WHERE IDType=1 ))");
            var fromBuilder = new StringBuilder();

            var lower = expr.ToLowerInvariant();
            var usedTables = new List<string>();
            // usedTables follows the order of _knownTables, not the order of the names in the
            // expression.
            foreach (string table in this._knownTables)
            {
                if (lower.Contains(table))
                    usedTables.Add(table);
            }

            List<string> dependencies = new List<string>();

            // Each dependency is collected once, and it is added to the list only when not already
            // present, so the list has no duplicates before sorting.
            foreach (var tbl in _mandatoryTables.Keys)
            {
                if (usedTables.Contains(tbl))
                {
                    foreach (var referenceTableName in _mandatoryTables[tbl])
                    {
                        if (!dependencies.Contains(referenceTableName))
                            dependencies.Add(referenceTableName);
                    }
                }
            }

            var tableList = new List<string>();
            tableList.AddRange(usedTables);
            foreach (var dependency in dependencies)
            {
                if (!tableList.Contains(dependency))
                    tableList.Add(dependency);
            }

            // The weight sort gives the default chain. The count-specific blocks below replace it
            // with a fixed chain for certain exact sets of tables.
            tableList.Sort(CompareTableEntries);

            if (tableList.Count == 2)
            {
                // With exactly tbldetail and tblhistory, and a condition containing every listed
                // fragment (matched case-sensitively), the method returns a fixed LEFT JOIN at
                // once. Otherwise the pair falls through to the normal chain.
                if (tableList.Contains("tbldetail") && tableList.Contains("tblhistory"))
                {
                    // a lot of rating values are without history, so use left join instead of inner
                    if (expr.Contains("(tbldetail.lastplayed is null)") &&
                        expr.Contains("(tblhistory.user_id=") &&
                        (expr.Contains("DATE(tblhistory.playeddate)") ||
                         expr.Contains("ltrim(str(DATEPART(year,")) &&
                        expr.Contains("<= '"))
                    {
                        fromBuilder.AppendLine("tbldetail ");
                        fromBuilder.AppendLine("LEFT JOIN tblhistory ON ");
                        fromBuilder.AppendLine("tblhistory.detail_id = tbldetail.detail_id ");
                        return fromBuilder.ToString();
                    }
                }
                else if (tableList.Contains("tblentries") && tableList.Contains("tbldetail"))
                {
                    // tblentries (2) already sorts before tbldetail (3). The fixed order gives
                    // "tblentries" and then "INNER JOIN tbldetail ON
                    // tbldetail.detail_id=tblentries.detail_id", through the detail_id rule in the
                    // join loop.
                    tableList.Clear();
                    tableList.Add("tblentries");
                    tableList.Add("tbldetail");
                }
            }
            else if (tableList.Count > 2)
            {
                if (tableList.Count == 3)
                {
                    // The chain tbldetail, tblalbums, tblalbumreview joins tblalbums on
                    // tblalbums.album_id=tbldetail.album_id, then tblalbumreview on album_id from
                    // tblalbums.
                    if (tableList.Contains("tblalbums") && tableList.Contains("tblalbumreview") && tableList.Contains("tbldetail"))
                    {
                        tableList.Clear();
                        tableList.Add("tbldetail");
                        tableList.Add("tblalbums");
                        tableList.Add("tblalbumreview");
                    }
                    else if (tableList.Contains("tblalbums") && tableList.Contains("tbldetail") && tableList.Contains("tblrating"))
                    {
                        // The list is rewritten when tblalbums appears in source in any case, or
                        // when the where text has "tblalbums." and source lacks it. tblalbums and
                        // tblrating both weigh 1, so without the rewrite their order is not fixed.
                        // In the fixed chain, tblalbums after tblrating is joined back to
                        // tbldetail: tblalbums.album_id=tbldetail.album_id.
                        if ((!string.IsNullOrEmpty(where) && where.ToLowerInvariant().Contains("tblalbums.") &&
                            !source.Contains("tblalbums")) || source.ToLowerInvariant().Contains("tblalbums"))
                        {
                            tableList.Clear();
                            tableList.Add("tbldetail");
                            tableList.Add("tblrating");
                            tableList.Add("tblalbums");
                        }
                    }
                    else if (tableList.Contains("tbldetail") && tableList.Contains("tblvolume_x_detail") && tableList.Contains("tblvolumes"))
                    {
                        // Sorted by weight this set would start with tblvolumes (0). The fixed
                        // chain starts at tbldetail and gives
                        // tblvolume_x_detail.detail_id=tbldetail.detail_id, then
                        // tblvolumes.collection_id=tblvolume_x_detail.volume_id.
                        tableList.Clear();
                        tableList.Add("tbldetail");
                        tableList.Add("tblvolume_x_detail");
                        tableList.Add("tblvolumes");
                    }
                    else if (tableList.Contains("tbldetail") &&
                        tableList.Contains("tblentries") &&
                        tableList.Contains("tblplaylists"))
                    {
                        // Produces tbldetail.detail_id=tblentries.detail_id, then
                        // tblplaylists.playlist_id=tblentries.playlist_id, both through the column
                        // overrides after the first rule set.
                        tableList.Clear();
                        tableList.Add("tbldetail");
                        tableList.Add("tblentries");
                        tableList.Add("tblplaylists");
                    }
                    else if (tableList.Contains("tbldetail") &&
                        tableList.Contains("tblentries") &&
                        tableList.Contains("tblrating"))
                    {
                        // The tblrating join in this chain is rewritten at the end of the loop to
                        // join on detail_id instead of entry_id.
                        tableList.Clear();
                        tableList.Add("tbldetail");
                        tableList.Add("tblentries");
                        tableList.Add("tblrating");
                    }
                }

                // The four-table checks are separate ifs, not else-ifs, so each rewritten list is
                // tested again by the next condition. Each condition needs a different set of four
                // tables, so at most one rewrites the list.
                if (tableList.Count == 4)
                {
                    if (tableList.Contains("tblalbums")
                        && tableList.Contains("tblartists")
                        && tableList.Contains("tbldetail")
                        && tableList.Contains("tblartist_x_detail")
                    )
                    {
                        // Produces tblartist_x_detail.artist_id=tblartists.artist_id, then
                        // tbldetail.detail_id=tblartist_x_detail.detail_id, then
                        // tblalbums.album_id=tbldetail.album_id.
                        tableList.Clear();
                        tableList.Add("tblartists");
                        tableList.Add("tblartist_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblalbums");
                    }

                    if (tableList.Contains("tblrating")
                         && tableList.Contains("tblgenres")
                         && tableList.Contains("tbldetail")
                         && tableList.Contains("tblgenre_x_detail")
                        )
                    {
                        tableList.Clear();
                        tableList.Add("tblrating");
                        tableList.Add("tbldetail");
                        tableList.Add("tblgenre_x_detail");
                        tableList.Add("tblgenres");
                    }

                    if (tableList.Contains("tblcountries")
                         && tableList.Contains("tblartists")
                         && tableList.Contains("tbldetail")
                         && tableList.Contains("tblartist_x_detail")
                        )
                    {
                        // The last join uses the override for tblcountries after tblartists:
                        // tblcountries.country_id=tblartists.country_id.
                        tableList.Clear();
                        tableList.Add("tbldetail");
                        tableList.Add("tblartist_x_detail");
                        tableList.Add("tblartists");
                        tableList.Add("tblcountries");
                    }

                    if (tableList.Contains("tblartists")
                         && tableList.Contains("tblrating")
                         && tableList.Contains("tblartist_x_detail")
                         && tableList.Contains("tbldetail")
                        )
                    {
                        tableList.Clear();
                        tableList.Add("tblartists");
                        tableList.Add("tblartist_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblrating");
                    }
                }
                else if (tableList.Count == 5)
                {
                    // Exactly one five-table chain can apply. Each chain walks from one side table
                    // through tbldetail to the other side. In the last case, tblalbums follows
                    // tblrating and is redirected to tbldetail in the join loop.
                    if (tableList.Contains("tblartists")
                        && tableList.Contains("tblgenres")
                        && tableList.Contains("tblartist_x_detail")
                        && tableList.Contains("tblgenre_x_detail")
                        && tableList.Contains("tbldetail")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tblartists");
                        tableList.Add("tblartist_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblgenre_x_detail");
                        tableList.Add("tblgenres");
                    }
                    else if (tableList.Contains("tblartists")
                        && tableList.Contains("tbllabels")
                        && tableList.Contains("tblartist_x_detail")
                        && tableList.Contains("tbllabels_x_detail")
                        && tableList.Contains("tbldetail")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tblartists");
                        tableList.Add("tblartist_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tbllabels_x_detail");
                        tableList.Add("tbllabels");
                    }
                    else if (tableList.Contains("tblalbumrating")
                        && tableList.Contains("tblgenres")
                        && tableList.Contains("tblalbums")
                        && tableList.Contains("tblgenre_x_detail")
                        && tableList.Contains("tbldetail")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tblgenres");
                        tableList.Add("tblgenre_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblalbums");
                        tableList.Add("tblalbumrating");
                    }
                    else if (tableList.Contains("tblalbumrating")
                        && tableList.Contains("tbllabels")
                        && tableList.Contains("tblalbums")
                        && tableList.Contains("tbllabels_x_detail")
                        && tableList.Contains("tbldetail")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tbllabels");
                        tableList.Add("tbllabels_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblalbums");
                        tableList.Add("tblalbumrating");
                    }
                    else if (tableList.Contains("tblalbums")
                        && tableList.Contains("tblrating")
                        && tableList.Contains("tblgenres")
                        && tableList.Contains("tblgenre_x_detail")
                        && tableList.Contains("tbldetail")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tblgenres");
                        tableList.Add("tblgenre_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblrating");
                        tableList.Add("tblalbums");
                    }
                }
                else if (tableList.Count == 6)
                {
                    // Like the four-table block, these are separate ifs. In each chain the final
                    // tblalbums or tblrating follows a table it has no column with, and the join
                    // loop redirects it to tbldetail, for example
                    // tblalbums.album_id=tbldetail.album_id after tblgenres.
                    if (tableList.Contains("tblalbums")
                        && tableList.Contains("tblartists")
                        && tableList.Contains("tblgenres")
                        && tableList.Contains("tblartist_x_detail")
                        && tableList.Contains("tblgenre_x_detail")
                        && tableList.Contains("tbldetail")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tblartists");
                        tableList.Add("tblartist_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblgenre_x_detail");
                        tableList.Add("tblgenres");
                        tableList.Add("tblalbums");
                    }

                    if (tableList.Contains("tblartists")
                        && tableList.Contains("tblartist_x_detail")
                        && tableList.Contains("tbldetail")
                        && tableList.Contains("tblgenres")
                        && tableList.Contains("tblgenre_x_detail")
                        && tableList.Contains("tblrating")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tblartists");
                        tableList.Add("tblartist_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblgenre_x_detail");
                        tableList.Add("tblgenres");
                        tableList.Add("tblrating");
                    }

                    if (tableList.Contains("tblartists")
                        && tableList.Contains("tblartist_x_detail")
                        && tableList.Contains("tbldetail")
                        && tableList.Contains("tbllabels")
                        && tableList.Contains("tbllabels_x_detail")
                        && tableList.Contains("tblalbums")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tblartists");
                        tableList.Add("tblartist_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tbllabels_x_detail");
                        tableList.Add("tbllabels");
                        tableList.Add("tblalbums");
                    }

                    if (tableList.Contains("tblalbumrating")
                        && tableList.Contains("tblgenres")
                        && tableList.Contains("tblalbums")
                        && tableList.Contains("tblgenre_x_detail")
                        && tableList.Contains("tbldetail")
                        && tableList.Contains("tblhistory")
                    )
                    {
                        tableList.Clear();
                        tableList.Add("tblgenres");
                        tableList.Add("tblgenre_x_detail");
                        tableList.Add("tbldetail");
                        tableList.Add("tblhistory");
                        tableList.Add("tblalbums");
                        tableList.Add("tblalbumrating");
                    }
                }
            }

            var cnt = 0;
            // Each later table is joined to the table just before it, using both tables' default
            // columns. The pair rules below swap in other columns, and some point the reference
            // side at tbldetail instead of the previous table.
            foreach (var join in tableList)
            {
                if (cnt == 0)
                {
                    fromBuilder.AppendLine(join);
                }
                else
                {
                    var prev = tableList[cnt - 1];

                    var referenceTableName = prev;
                    var field1 = this._bindFields[referenceTableName];
                    var dependentTableName = join;
                    var field2 = this._bindFields[join];

                    // Junction tables next to tbldetail are linked by detail_id instead of their
                    // own id. tbldetail after tblgenre_x_detail joins on
                    // tbldetail.detail_id=tblgenre_x_detail.detail_id.
                    if (dependentTableName == "tbldetail" && referenceTableName == "tblartist_x_detail")
                        field1 = "detail_id";
                    else if (dependentTableName == "tbldetail" && referenceTableName == "tblentries")
                        field1 = "detail_id";
                    else if (dependentTableName == "tbldetail" && referenceTableName == "tbllabels_x_detail")
                        field1 = "detail_id";
                    else if (dependentTableName == "tbldetail" && referenceTableName == "tblgenre_x_detail")
                        field1 = "detail_id";

                    else if (dependentTableName == "tblgenre_x_detail" && referenceTableName == "tbldetail")
                    {
                        field1 = "detail_id";
                        field2 = "detail_id";
                    }

                    else if (dependentTableName == "tblartist_x_detail" && referenceTableName == "tbldetail")
                        field2 = "detail_id";
                    else if (dependentTableName == "tblvolume_x_detail" && referenceTableName == "tbldetail")
                        field2 = "detail_id";
                    else if (dependentTableName == "tblalbums" && referenceTableName == "tbldetail")
                        field1 = "album_id";
                    else if (dependentTableName == "tbldetail" && referenceTableName == "tblalbums")
                    {
                        field1 = "album_id";
                        field2 = "album_id";
                    }

                    else if (dependentTableName == "tblalbums" && referenceTableName == "tblgenres")
                    {
                        // Changing referenceTableName makes def1 name tbldetail, so tblalbums or
                        // tblrating joins tbldetail even though the previous table is different.
                        // The fixed chains always place tbldetail earlier in the list.
                        referenceTableName = "tbldetail";
                        field1 = "album_id";
                    }

                    else if (dependentTableName == "tblalbums" && referenceTableName == "tblrating")
                    {
                        referenceTableName = "tbldetail";
                        field1 = "album_id";
                    }

                    else if (dependentTableName == "tblrating" && referenceTableName == "tblgenres")
                    {
                        referenceTableName = "tbldetail";
                        field1 = "detail_id";
                    }

                    else if (dependentTableName == "tbllabels_x_detail" && referenceTableName == "tbldetail")
                        field2 = "detail_id";
                    else if (dependentTableName == "tblalbums" && referenceTableName == "tbllabels")
                    {
                        referenceTableName = "tbldetail";
                        field1 = "album_id";
                    }
                    else if (dependentTableName == "tblalbums" && referenceTableName == "tblhistory")
                    {
                        referenceTableName = "tbldetail";
                        field1 = "album_id";
                    }

                    // The ON clause is written with the dependent side first: def2=def1.
                    var def1 = referenceTableName + "." + field1;
                    var def2 = dependentTableName + "." + field2;

                    // These rules replace whole column references after def1 and def2 are built.
                    // Some name a table other than the two being joined, such as
                    // tblgenres.genre_style_id for tblgenrestyles.
                    if (dependentTableName == "tblalbumreview" && referenceTableName == "tbldetail")
                    {
                        def2 = "tblalbumreview.album_id";
                        def1 = "tbldetail.album_id";
                    }
                    else if (dependentTableName == "tblgenrestyles" && referenceTableName == "tbldetail")
                    {
                        def1 = "tblgenres.genre_style_id";
                    }
                    else if (dependentTableName == "tblcountries" && referenceTableName == "tblartists")
                    {
                        def1 = "tblartists.country_id";
                    }
                    else if (dependentTableName == "tblvolumes" && referenceTableName == "tblvolume_x_detail")
                    {
                        def1 = "tblvolume_x_detail.volume_id";
                        def2 = "tblvolumes.collection_id";
                    }
                    else if (dependentTableName == "tblentries" && referenceTableName == "tbldetail")
                    {
                        def2 = "tbldetail.detail_id";
                        def1 = "tblentries.detail_id";
                    }
                    else if (dependentTableName == "tblplaylists" && referenceTableName == "tblentries")
                    {
                        def1 = "tblentries.playlist_id";
                    }

                    // When tblrating follows tblentries and tbldetail is in the list, the entry_id
                    // pairing is replaced, so tblrating joins on
                    // tbldetail.detail_id=tblrating.detail_id.
                    if (
                        tableList.Contains("tbldetail")
                        && tableList.Contains("tblentries")
                        && tableList.Contains("tblrating")
                        && dependentTableName == "tblrating"
                        && def2 == "tblrating.detail_id"
                        && def1 == "tblentries.entry_id"
                        )
                    {
                        def2 = "tbldetail.detail_id";
                        def1 = "tblrating.detail_id";

                    }

                    // hasLeftJoin applies to every join in the chain, not to one table.
                    var join1 = hasLeftJoin
                        ? $"LEFT JOIN {dependentTableName} ON {def2}={def1}"
                        : $"INNER JOIN {dependentTableName} ON {def2}={def1}";
                    fromBuilder.AppendLine(join1);
                }

                cnt++;
            }

            // One table gives its name and a line break; an expression with no known table gives
            // an empty string.
            return fromBuilder.ToString();

        }

    }

    public class GeneralHelper
    {
        public static int OccurancesOfChar(string data, char c)
        {
            // Counts matches with LINQ, so a null string throws ArgumentNullException.
            return data.Count(x => x == c);
        }
    }
}
