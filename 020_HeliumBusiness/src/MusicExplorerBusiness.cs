/*
 * Expands music explorer tree nodes lazily and loads the tracks behind a node. GetChildNodes picks
 * the child level from the parent's Structure list. Fixed root branches come from
 * MusicExplorerSettings lists, user categories from a dedicated query, and every other node from a
 * SQL builder that is cached on node.Sql. Each child inherits the rest of the Structure chain and
 * the parent's filter, so deeper levels narrow the query step by step. GetTracksAsync reuses a
 * node's WHERE clause to fetch distinct track ids and resolves them against TracksCache. The last
 * three methods copy node lists to and from the settings singleton through AutoMapper.
 */
using System;
using Helium.Business.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Linq;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Caches;
using Helium.Business.Helpers;
using Helium.Dal.Interfaces;
using Helium.Dal.SQL;
using Helium.Models;
using Helium.Models.Helpers;
using Helium.Models.SqlResult;
using Helium.Models.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.Business
{
    public class MusicExplorerBusiness : IMusicExplorerBusiness
    {
        private readonly IMusicExplorerDal _musicExplorerDal;
        private readonly ILog _log;
        /// <summary>
        /// Passed on to NodeSqlGenerator when building filters and queries.
        /// </summary>
        private readonly IConnectionData connectionData;

        public MusicExplorerBusiness(IMusicExplorerDal dal, ILog log, IConnectionData connectionData)
        {
            _musicExplorerDal = dal;
            _log = log;
            this.connectionData = connectionData;
        }

        /// <summary>
        /// Returns the node's existing Children unless force is set or that list is empty; an empty
        /// list triggers a fresh query. The method never assigns node.Children itself, but it does
        /// store the generated SQL on node.Sql for reuse.
        /// </summary>
        public ObservableCollection<MusicExplorerNode> GetChildNodes(MusicExplorerNode node, string parameter, bool force = false)
        {
            ObservableCollection<MusicExplorerNode> children = new ObservableCollection<MusicExplorerNode>();

            if (node.Children != null && node.Children.Count > 0 && !force) return node.Children;

            // The Untagged and MefolaBranding roots are built from fixed settings lists, with no
            // database access.
            if (node.IsRoot && (node.NodeType == NodeType.Untagged))
            {
                GenerateUntaggedChildren(children, node);
                return children;
            }

            if (node.IsRoot && (node.NodeType == NodeType.MefolaBranding))
            {
                GenerateFavoritChildren(children, node);
                return children;
            }

            // The child level comes from Structure[0], or is AudioPath for path nodes; see
            // GetChildNode.
            NodeType childNode = GetChildNode(node);

            // AudioPath nodes always rebuild their SQL, so the path parameter is taken from the
            // node's current OtherData or Name.
            if (node.NodeType == NodeType.AudioPath)
                force = true;

            // A cached, valid node.Sql is reused unless force is set, so repeated expansion skips
            // query generation.
            if ((node.Sql == null || !node.Sql.HasValidSql()) || force)
            {
                // A root with no Structure has no levels below it, so it yields no children.
                if (node.IsRoot && childNode == NodeType.None)
                    return children;

                // The top UserCategories node queries with parent id -1; nodes under it query with
                // their own Id. Both filter by the active user. This query is not stored on
                // node.Sql, so it runs on every call.
                if (node.NodeType == NodeType.UserCategories || node.RootNode == NodeType.UserCategories)
                {
                    SqlQueryBuilder sb = new SqlQueryBuilder();
                    sb.Select(MusicExplorerSqlConstants.SELECT_USER_CATEGORIES);
                    sb.Where(string.Format(MusicExplorerSqlConstants.WHERE_USER_CATEGORIES, node.NodeType == NodeType.UserCategories ? -1 : node.Id, HeliumGlobal.Instance.ActiveUserId));
                    sb.OrderBy("tblCategories.Category_name");
                    sb.From("tblCategories");

                    List<MusicExplorerResult> resultUC = CreateData(this._musicExplorerDal.GetNodeData(sb.GetSql()), childNode);
                    GenerateUserCategoryChildren(children, resultUC, node);
                    return children;
                }

                SqlQueryBuilder builder = GenerateChildSqlQuery(node, childNode);
                node.Sql = builder;
            }

            // Types listed in UntaggedChildren act as leaves. Their SQL has already been stored
            // above, so GetTracksAsync can still use it.
            if (MusicExplorerSettings.Instance.UntaggedChildren.Contains(node.NodeType))
                return children;

            bool isAudioPath = node.NodeType == NodeType.AudioPath || node.NodeType == NodeType.MefolaAudioPath;
            Stopwatch sw = new Stopwatch();
            sw.Start();

            List<MusicExplorerResult> data = CreateData(_musicExplorerDal.GetNodeData(node.Sql.GetSql(), isAudioPath), childNode);

            sw.Restart();

            // Path results are reduced to the next folder level, with duplicates removed
            // case-insensitively.
            if (node.NodeType == NodeType.AudioPath)
            {
                // On MySQL, names are full paths. For node.Path "D:\Music", the name
                // "D:\Music\Rock\a.mp3" becomes "Rock\a.mp3" and then "Rock". A file directly in
                // the folder keeps its file name. Each name must be longer than node.Path plus one
                // character, or Substring throws.
                if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.mySql)
                {
                    var dist1 = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                    foreach (var item in data)
                    {
                        var testItem = item.Name.Substring(node.Path.Length + 1);

                        var pos1 = testItem.IndexOf(@"\", StringComparison.InvariantCultureIgnoreCase);
                        if (pos1 != -1) testItem = testItem.Substring(0, pos1);

                        dist1.Add(testItem);
                    }

                    data.Clear();
                    foreach (var item in dist1)
                        data.Add(new MusicExplorerResult { Name = item });
                }
                else
                {
                    // Here each name is cut at its first backslash, and names without one are
                    // dropped. For example, ["Rock\a.mp3", "b.mp3"] becomes ["Rock"]. If no name
                    // contains a backslash, data is left unchanged.
                    HashSet<string> dist = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                    foreach (MusicExplorerResult item in data)
                    {
                        int pos = item.Name.IndexOf(@"\", StringComparison.InvariantCultureIgnoreCase);
                        if (pos != -1)
                        {
                            dist.Add(item.Name.Substring(0, pos));
                        }
                    }

                    if (dist.Count > 0)
                    {
                        data.Clear();
                        foreach (string item in dist)
                            data.Add(new MusicExplorerResult { Name = item });
                    }
                }
            }

            // Select runs lazily, so each GenerateNode call sees sortOrder after the previous
            // iteration's increment, giving 0, 1, 2 and so on in query order.
            int sortOrder = 0;
            foreach (MusicExplorerNode item in data.Select(item => GenerateNode(item, childNode, sortOrder)))
            {
                item.Structure = GetChildStructure(node);
                // Children carry the parent's filter. GenerateChildSqlQuery adds it to theirs, so
                // the restrictions accumulate down the tree.
                item.Filter = NodeSqlGenerator.GetFilter(node, HeliumGlobal.Instance.DatabaseType, connectionData);
                item.OtherData = node.IsRoot ? item.Name : NodeSqlGenerator.GetOtherDataFilter(node,item);
                item.RootNode = node.RootNode;
                // A child is expandable only while levels remain in its Structure.
                item.Expandable = item.Structure != null && item.Structure.Count > 0;
                item.IsCustomizable = MusicExplorerHelper.IsNodeCustamizable(item.NodeType);

                children.Add(item);
                sortOrder++;
            }

            sw.Restart();

            // The final order is a natural sort by Name. SortOrder therefore records query order,
            // not display order.
            return OrderByHelper.OrderByNatural(children, x => x.Name, null).ToObservableCollection();
        }

        /// <summary>
        /// Builds the query for childNode. isTracks is passed to the generator so it produces the
        /// track variant. Both the inherited node.Filter and the node's own filter are added as
        /// WHERE conditions. The FROM clause is generated by the DAL from the assembled SQL, so it
        /// must be set last.
        /// </summary>
        private SqlQueryBuilder GenerateChildSqlQuery(MusicExplorerNode node, NodeType childNode, bool isTracks = false)
        {
            var libParam = new List<string>();
            GetLibraryParameters(node, libParam);

            var builder = NodeSqlGenerator.GetSql(childNode, HeliumGlobal.Instance.DatabaseType, isTracks,connectionData,libParam.ToArray());
            builder.Where(node.Filter);
            builder.Where(NodeSqlGenerator.GetFilter(node, HeliumGlobal.Instance.DatabaseType, connectionData));
            builder.From(_musicExplorerDal.GenerateFrom(builder.GetSql()));
            return builder;
        }

        /// <summary>
        /// Only path nodes add a parameter: the folder prefix with a trailing backslash and single
        /// quotes doubled for a SQL literal. For example, OtherData "D:\Bob's" gives "D:\Bob''s\".
        /// A root with empty OtherData gives "". All other node types leave the list empty.
        /// </summary>
        private static void GetLibraryParameters(MusicExplorerNode node, List<string> queryParameters)
        {
            if (node.NodeType == NodeType.AudioPath || node.NodeType == NodeType.NavigatorTreeAudioPath)
            {
                var locPath = string.IsNullOrEmpty(node.OtherData)
                    ? node.IsRoot ? "" : node.Name + @"\"
                    : node.OtherData + @"\";

                locPath = locPath.Replace("'", "''");
                queryParameters.Add(locPath);
            }

        }

        /// <summary>
        /// Each favorites child is seeded with the Structure levels that let it expand. Types not
        /// named here get an empty Structure.
        /// </summary>
        private void GenerateFavoritChildren(ObservableCollection<MusicExplorerNode> childList, MusicExplorerNode parentNode)
        {
            foreach (NodeType nt in MusicExplorerSettings.Instance.FavoritChildren)
            {
                MusicExplorerNode item = CreateSpecialNode(nt, nt.ToString(), (int)nt, 0, parentNode);
                if (item.NodeType == NodeType.MefolaSearch ) item.Structure.Add(NodeType.MefolaSearchResult);
                if (item.NodeType == NodeType.Mefola_Saved_Results ) item.Structure.Add(NodeType.Playlist);
                if (item.NodeType == NodeType.MefolaMusicTaste ) {
                    item.Structure.Add(NodeType.MefolaMusicTasteArtist);
                    item.Structure.Add(NodeType.SpecialMefolaTrendingArtist);
                }
                childList.Add(item);
            }
        }
        /// <summary>
        /// Each untagged child's Structure holds its own type, so GetChildNode resolves back to the
        /// same type. GetChildNodes then stops at the UntaggedChildren check.
        /// </summary>
        private void GenerateUntaggedChildren(ObservableCollection<MusicExplorerNode> childList, MusicExplorerNode parentNode)
        {
            foreach (NodeType nt in MusicExplorerSettings.Instance.UntaggedChildren)
            {
                MusicExplorerNode item = CreateSpecialNode(nt, nt.ToString(), (int)nt, 0, parentNode);
                item.Structure.Add(nt);
                childList.Add(item);
            }
        }

        /// <summary>
        /// Creates one UserCategory node per result row, keeping the row's Id so the next expansion
        /// can query its subcategories.
        /// </summary>
        private void GenerateUserCategoryChildren(ObservableCollection<MusicExplorerNode> childList, List<MusicExplorerResult> data, MusicExplorerNode parentNode)
        {
            int sortOrder = 0;
            foreach (var item in data)
            {
                MusicExplorerNode node = CreateGenericNode(NodeType.UserCategory, item.Name, item.Id, sortOrder, parentNode,
                       string.Format(MusicExplorerHelper.ImageFormat, "xxx.png"));
                node.Structure.Add(NodeType.UserCategory);
                childList.Add(node);
                sortOrder++;
            }
        }

        /// <summary>
        /// Builds a node with an empty Structure and Filter, and records the parent's type as
        /// RootNode.
        /// </summary>
        private MusicExplorerNode CreateGenericNode(NodeType nodeType, string name, int id, int sortOrder, MusicExplorerNode parent, string imageUrl)
        {
            MusicExplorerNode node = new Models.Types.MusicExplorerNode
            {
                NodeType = nodeType,
                Name = name,
                SortOrder = sortOrder,
                IsRoot = false,
                SortValue = name,
                Id = id,
                OtherData = "",
                IsVisible = true,
                Structure = new List<NodeType>(),
                Filter = "",
                RootNode = parent.NodeType,
                Expandable = true,
                IsCustomizable = false
            };
            sortOrder++;
            node.imageUrl = string.Format(MusicExplorerHelper.ImageFormat, (int)node.NodeType);

            return node;
        }
        private MusicExplorerNode CreateSpecialNode(NodeType nodeType, string name, int id, int sortOrder, MusicExplorerNode parent)
        {
            MusicExplorerNode node = new Models.Types.MusicExplorerNode
            {
                NodeType = nodeType,
                Name = name,
                SortOrder = sortOrder,
                IsRoot = false,
                SortValue = name,
                Id = id,
                OtherData = "",
                IsVisible = true,
                Structure = new List<NodeType>(),
                Filter = "",
                RootNode = parent.NodeType,
                Expandable = true,
                IsCustomizable = false
            };
            sortOrder++;
            node.imageUrl = string.Format(MusicExplorerHelper.ImageFormat, (int)node.NodeType);

            return node;
        }

        /// <summary>
        /// Decade levels are derived from year values. Every other level uses the rows as returned.
        /// </summary>
        private List<MusicExplorerResult> CreateData(List<MusicExplorerResult> nodeData, NodeType childNode)
        {
            if (IsDecadeNode(childNode))
            {
                return CreateDecadeData(nodeData);
            }
            else return nodeData;
        }

        private bool IsDecadeNode(NodeType childNode)
        {
            return MusicExplorerSettings.Instance.DecadeNodes.Contains(childNode);
        }

        /// <summary>
        /// Each Id is treated as a year and rounded down to its decade: 1987 gives 1980. Ids below
        /// 1 are skipped, and Ids above 9999 make the DateTime constructor throw. Duplicates
        /// collapse, and the first occurrence sets the order.
        /// </summary>
        public List<MusicExplorerResult> CreateDecadeData(List<MusicExplorerResult> nodeData)
        {
            var result = new List<MusicExplorerResult>();

            List<int> decades = new List<int>();

            foreach (var item in nodeData)
            {
                if (item.Id < DateTime.MinValue.Year) continue;
                DateTime date = new DateTime(item.Id, 1, 1);
                int year = date.Year - date.Year % 10;
                decades.Add(year);
            }

            foreach (var item in decades.Distinct())
            {
                result.Add(new MusicExplorerResult { Id = item, Name = item.ToString() });
            }
            return result;
        }

        private bool IsYearNode(NodeType childNode)
        {
            return MusicExplorerSettings.Instance.YearNodes.Contains(childNode);
        }

        /// <summary>
        /// Passes the parent's Structure down minus its first level. For example, [Artist, Album,
        /// Track] becomes [Album, Track]. A one-level Structure leaves an empty list. That list is
        /// AudioPath only when the parent is an AudioPath node with fewer than two levels.
        /// </summary>
        private List<NodeType> GetChildStructure(MusicExplorerNode parent)
        {
            var newNt = new List<NodeType>();

            if (parent.NodeType == NodeType.AudioPath) newNt.Add(NodeType.AudioPath);

            if (parent.Structure != null && parent.Structure.Count > 1)
            {
                newNt = parent.Structure.GetRange(1, parent.Structure.Count - 1);
            }
            return newNt;
        }

        /// <summary>
        /// Path nodes always yield AudioPath children. Otherwise the first Structure entry is the
        /// child level, and None signals there is nothing below.
        /// </summary>
        internal NodeType GetChildNode(MusicExplorerNode parent)
        {
            if (parent.NodeType == NodeType.NavigatorTreeAudioPath || parent.NodeType == NodeType.AudioPath) return NodeType.AudioPath;
            else if (parent.Structure != null && parent.Structure.Count > 0)
            {
                return parent.Structure[0];
            }
            else return NodeType.None;
        }

        /// <summary>
        /// Maps a result row to a node. For enum-backed levels, the Name and image are replaced,
        /// using the row's Id as the enum value.
        /// </summary>
        private MusicExplorerNode GenerateNode(MusicExplorerResult item, NodeType nodeType, int sortOrder)
        {
            MusicExplorerNode node = new Models.Types.MusicExplorerNode
            {
                NodeType = nodeType,
                Name = item.Name,
                SortOrder = sortOrder,
                IsRoot = false,
                SortValue = item.Name,
                Id = item.Id,
                OtherData = item.OtherData,
                IsVisible = true
            };
            node.imageUrl = string.Format(MusicExplorerHelper.ImageFormat, (int)node.NodeType);

            if (nodeType == Models.NodeType.ReleaseType)
            {
                node.Name = HeliumGlobal.Instance.GetReleaseTypeName((ReleaseTypes)(byte)item.Id);
                node.imageUrl = string.Format(MusicExplorerHelper.ReleaseTypeImageFormat, node.Id);
            }
            else if (nodeType == Models.NodeType.QualityLevel)
            {
                node.Name = ((TrackQuality)(byte)item.Id).ToString();
                node.imageUrl = string.Format(MusicExplorerHelper.QualityImageFormat, node.Id);
            }
            else if (nodeType == Models.NodeType.Rating)
            {
                // The downsized rating is halved for display: a value of 7 shows as "3.5".
                node.Name = (node.Id.DownsizeRating() / 2.0).ToString();
                node.imageUrl = string.Format(MusicExplorerHelper.RatingImageFormat, node.Id.DownsizeRating());
            }

            return node;
        }

        /// <summary>
        /// Returns an empty collection for a null node, or for a root other than
        /// SpecialSearchResult. SQL is built here only when the node has none yet, and the track
        /// variant is used for it.
        /// </summary>
        public async Task<ObservableCollection<HeliumTrack>> GetTracksAsync(MusicExplorerNode node)
        {
            ObservableCollection<HeliumTrack> tracks = new ObservableCollection<HeliumTrack>();

            var sb = new SqlQueryBuilder();

            if (node == null) return tracks;

            if (node.IsRoot && !(node.NodeType == NodeType.SpecialSearchResult)) return tracks;

            string where = string.Empty;

            if (!node.IsRoot)
            {
                if (node.Sql == null)
                {
                    NodeType childNode = GetChildNode(node);
                    // A node with nothing below it queries at its own level.
                    if (childNode == NodeType.None) childNode = node.NodeType;
                    node.Sql = GenerateChildSqlQuery(node, childNode, true);
                    where = node.Sql.Where();
                }
            }


            where = where.EndsWith(@"\") ? System.Text.RegularExpressions.Regex.Replace(node.Sql.Where(), @"(\\)+%'\)$", "%')", System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace) : node.Sql.Where();

            // Finds the first %...% LIKE pattern and removes trailing backslashes before its
            // closing %. For example, "%D:\Music\%" becomes "%D:\Music%". Every occurrence of the
            // matched text is replaced.
            var pattern = "([%])(.*?)(?=[%])\\1";
            var match = System.Text.RegularExpressions.Regex.Match(where, pattern);
            if (match.Success)
            {
                var temp = match.Groups[0].Value;
                var replace = temp.TrimEnd(new[] { '%' });

                if (replace.EndsWith(@"\")) replace = RemoveTrailingSlashes(replace);

                var test = new System.Text.StringBuilder(replace);
                test.Append("%");
                where = where.Replace(temp, test.ToString());
            }



            sb.Where(@where);


            // Path nodes on MySQL are ordered by disc, track and file name. Every other node type
            // is ordered by Detail_ID.
            if (node.NodeType == NodeType.AudioPath)
            {
                if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.mySql)
                    sb.OrderBy("tbldetail.current_cd, tbldetail.current_track, tbldetail.filename");

            }
            else sb.OrderBy("tblDetail.Detail_ID");


            // Only distinct track ids are fetched. The FROM clause is generated from the SQL built
            // so far, so it comes after WHERE and SELECT.
            sb.Select(" DISTINCT tblDetail.Detail_ID ");
            sb.From(_musicExplorerDal.GenerateFrom(sb.GetSql()));
            string query = sb.GetSql();

            List<int> trackIds = new List<int>();
            trackIds = await this._musicExplorerDal.GetNodeTrackData(query);

            // Ids are resolved against TracksCache, excluding MixMaster tracks. Ids missing from
            // the cache are dropped. Path nodes keep only files under node.Path and are sorted by
            // disc and track; other results follow the cache's enumeration order.
            if (node.NodeType == NodeType.AudioPath) tracks = (from t in TracksCache.Tracks
                                                               where
                                                                   trackIds.Contains(t.Key) && !t.Value.MixMaster &&
                                                                   t.Value.FullFilename.StartsWith(node.Path + @"\", StringComparison.InvariantCultureIgnoreCase)
                                                               select t.Value
                                                              ).OrderBy(t => t.CurrentCd).ThenBy(t => t.CurrentTrack).ToObservableCollection();
            else tracks = (from t in TracksCache.Tracks where trackIds.Contains(t.Key) && !t.Value.MixMaster select t.Value).ToObservableCollection();

            return tracks;
        }

        /// <summary>
        /// TrimEnd strips every trailing backslash in one pass, so the loop body runs at most once.
        /// </summary>
        public string RemoveTrailingSlashes(string sql)
        {
            while (sql.EndsWith(@"\"))
                sql = sql.TrimEnd('\\');
            return sql;
        }

        /// <summary>
        /// Returns mapped copies of the stored node settings, so edits to the returned collection
        /// do not reach the settings until UpdateNodes is called.
        /// </summary>
        public ObservableCollection<MusicExplorerNode> GetNodes()
        {
            return AutoMapper.Mapper.Map<List<MusicExplorerNode>>(MusicExplorerSettings.Instance.GetNodes()).ToObservableCollection();
        }

        /// <summary>
        /// Stores mapped copies, so later changes to the caller's list are not written into the
        /// settings.
        /// </summary>
        public void UpdateNodes(List<MusicExplorerNode> nodes)
        {
            List<MusicExplorerNode> nodeSettings = AutoMapper.Mapper.Map<List<MusicExplorerNode>>(nodes);
            MusicExplorerSettings.Instance.SetNodes(nodeSettings);
        }

        public void UpdateSelectedNode(MusicExplorerNode node)
        {
            MusicExplorerNode nodeSetting = AutoMapper.Mapper.Map<MusicExplorerNode>(node);
            MusicExplorerSettings.Instance.SelectedNode = nodeSetting;
        }
    }
}
