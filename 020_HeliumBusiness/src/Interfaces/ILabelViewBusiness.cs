using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.App.Models.Types;

namespace Helium.Business.Interfaces
{
    /// <summary>
    /// The record labels of the library as the desktop's label pages browse and edit them.
    /// </summary>
    public interface ILabelViewBusiness
    {
        void CacheAllLabelPictures();

        /// <summary>
        /// Receives progress texts while the labels load at start.
        /// </summary>
        Action<string> SplashUpdateAction { get; set; }

        Task GetAllLabelsStartupAsync();
        Task RecacheLabelsAsync(List<string> labelNames);
        Task RecacheLabelsByIdAsync(List<int> labelIds);

        HeliumLabel LabelFromCache(int labelId);
        Task<HeliumLabel> GetSpecificLabel(int labelId);
        Task<HeliumLabel> GetLabelOnly(int labelId);
        Task<int> GetLabelIdByNameAsync(string name);
        Task<List<string>> GetSublabelsAsync(int parentId);

        int CreateLabel(string name);
        Task UpdateLabelInformation(HeliumLabel label);
        Task SetParentLabelForLabel(string label, int parentId);
    }
}
