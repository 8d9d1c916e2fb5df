/*
 * Declares the label contract: id lookup with optional creation, full and filtered label queries,
 * updates to label information and pictures, and parent and sublabel links.
 */
using Helium.App.Models.Types;
using System.Collections.Generic;
using System.Data.Common;

namespace Helium.Dal.Interfaces
{
    public interface ILabelViewDal
    {
        /// <summary>
        /// createIfNotExists defaults to false, and that default is fixed at every call site made
        /// through this interface.
        /// </summary>
        int GetLabelId(string label, bool createIfNotExists = false);
        List<HeliumLabel> GetLabels(string inStatement, string arg);
        List<HeliumLabel> GetLabelsAll();
        /// <summary>
        /// Unlike GetAlbumFromReader and GetArtistFromReader, this reader method also needs a
        /// Dictionary&lt;int, string&gt; supplied by the caller.
        /// </summary>
        HeliumLabel GetLabelFromReader(DbDataReader reader, Dictionary<int, string> countries);
        List<int> GetLabelIds(string sqlArg);
        void UpdateLabelPicturePath(int labelId, string newFilename);
        HashSet<int> GetFilteredLabelIds(string filter);
        int CreateCountry(string country);
        void UpdateLabelInformation(HeliumLabel label);
        /// <summary>
        /// GetParentLabels is a read-only property despite its method-style name.
        /// </summary>
        List<HeliumLabelContainer> GetParentLabels { get; }
        List<string> GetSublabels(int parentId);
        void SetParentLabelForLabel(string label, int parentId);
        List<int> GetSublabelsForLabel(int parentId);
        HeliumLabel GetLabelOnly(int id);
    }
}
