using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;

namespace Helium.Business
{
    /// <summary>
    /// The label view over the label repository (049) and the label cache.
    /// </summary>
    public class LabelViewBusiness : ILabelViewBusiness
    {
        private readonly ILabelViewDal _dal;
        private readonly IHeliumLabelCache _labelCache;

        private readonly Helium.Abstractions.Interfaces.Helpers.IPictureCache _pictureCache;

        public LabelViewBusiness(ILabelViewDal dal, IHeliumLabelCache labelCache, Helium.Abstractions.Interfaces.Helpers.IPictureCache pictureCache)
        {
            _pictureCache = pictureCache;
            _dal = dal;
            _labelCache = labelCache;
            Caches.LabelCache.Cache = labelCache;
        }

        public Action<string> SplashUpdateAction { get; set; }

        /// <summary>
        /// The thumbnails of every label picture of the library, made in the picture cache (start-up, when the cache
        /// is new). A picture that cannot be read keeps the default image.
        /// </summary>
        public void CacheAllLabelPictures()
        {
            SplashUpdateAction?.Invoke("Label pictures");
            foreach (var item in _labelCache.Data.Values)
            {
                if (string.IsNullOrEmpty(item.LabelPicturePath) || !System.IO.File.Exists(item.LabelPicturePath))
                    continue;

                try
                {
                    _pictureCache.CreateImageCache(item.LabelPicturePath, item.LabelId, Helium.Abstractions.Interfaces.Helpers.ImageCacheType.Label);
                }
                catch (Exception)
                {
                    // An unreadable picture: the default image stays.
                }
            }
        }

        public async Task GetAllLabelsStartupAsync()
        {
            SplashUpdateAction?.Invoke("Labels");
            var labels = await _dal.GetLabelsAllAsync();
            _labelCache.Data.Clear();
            foreach (var label in labels)
                _labelCache.Add(label.LabelId, label);
        }

        /// <summary>
        /// Reloads the named labels (a name not in the library is skipped).
        /// </summary>
        public async Task RecacheLabelsAsync(List<string> labelNames)
        {
            var ids = new List<int>();
            foreach (var name in labelNames)
            {
                var id = await _dal.GetLabelIdAsync(name);
                if (id > 0)
                    ids.Add(id);
            }

            await RecacheLabelsByIdAsync(ids);
        }

        /// <summary>
        /// Reloads the given labels; an id no longer in the library leaves the cache.
        /// </summary>
        public async Task RecacheLabelsByIdAsync(List<int> labelIds)
        {
            if (labelIds == null || labelIds.Count == 0)
                return;

            var ids = labelIds.Distinct().ToList();
            var labels = await _dal.GetLabelsAsync(string.Join(",", ids), string.Empty);
            foreach (var id in ids)
                _labelCache.Remove(id);
            foreach (var label in labels)
                _labelCache.Add(label.LabelId, label);
        }

        public HeliumLabel LabelFromCache(int labelId) => _labelCache.GetById(labelId);

        /// <summary>
        /// The cached label, else the label read from the library.
        /// </summary>
        public async Task<HeliumLabel> GetSpecificLabel(int labelId) => _labelCache.GetById(labelId) ?? await _dal.GetLabelOnlyAsync(labelId);

        public Task<HeliumLabel> GetLabelOnly(int labelId) => _dal.GetLabelOnlyAsync(labelId);

        public Task<int> GetLabelIdByNameAsync(string name) => _dal.GetLabelIdAsync(name);

        public Task<List<string>> GetSublabelsAsync(int parentId) => _dal.GetSublabelsAsync(parentId);

        public int CreateLabel(string name) => _dal.CreateLabel(name);

        public async Task UpdateLabelInformation(HeliumLabel label)
        {
            await _dal.UpdateLabelInformationAsync(label);
            _labelCache.Remove(label.LabelId);
            _labelCache.Add(label.LabelId, label);
        }

        public Task SetParentLabelForLabel(string label, int parentId) => _dal.SetParentLabelForLabelAsync(label, parentId);
    }
}
