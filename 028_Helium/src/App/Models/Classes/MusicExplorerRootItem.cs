/*
 * Describes one root node of the music explorer: its NodeType, whether it is shown, and the node
 * types of its children. IsCustomizable returns true for the root types listed in its switch and
 * false for every other NodeType.
 */
namespace Helium.App.Models.Classes
{
    #region usings

    using System.Collections.Generic;

    using Helium.Models;

    #endregion

    /// <summary>
    ///     The music explorer root item.
    /// </summary>
    public class MusicExplorerRootItem
    {
        #region Public Properties

        public NodeType NodeType { get; set; }

        // used to determine visibillity
        public bool IsVisible { get; set; }

        /// <summary>
        /// This list is not initialized here, so it stays null until a caller assigns one.
        /// </summary>
        public List<NodeType> Childs { get; set; }

        public bool IsCustomizable
        {
            get
            {
                // The case labels fall through to a single return true, so marking another root
                // type as customizable only needs one more label. For example, AlbumRoot returns
                // true, while any NodeType not listed reaches the return false below.
                switch (this.NodeType)
                {
                    case NodeType.ArtistRoot:
                    case NodeType.AlbumRoot:
                    case NodeType.TitleRoot:
                    case NodeType.GenreRoot:
                    case NodeType.RecYearRoot:
                    case NodeType.RelYearRoot:
                    case NodeType.RatingRoot:
                    case NodeType.MoodRoot:
                    case NodeType.SituationRoot:
                    case NodeType.ReleaseTypeRoot:
                    case NodeType.QualityRoot:
                    case NodeType.SeriesRoot:
                    case NodeType.GroupingRoot:
                    case NodeType.UserDefinedRoot:
                    case NodeType.LabelsRoot:
                    case NodeType.UserDefinedRoot2:
                    case NodeType.UserDefinedRoot3:
                    case NodeType.UserDefinedRoot4:
                    case NodeType.UserDefinedRoot5:
                    case NodeType.AlbumArtistRoot:
                    case NodeType.UserDefinedRoot6:
                    case NodeType.UserDefinedRoot7:
                    case NodeType.UserDefinedRoot8:
                    case NodeType.UserDefinedRoot9:
                    case NodeType.UserDefinedRoot10:
                        return true;
                }

                return false;
            }
        }

        #endregion
    }
}
