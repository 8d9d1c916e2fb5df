using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;


namespace Helium.App.UserControls
{
    public class CollVolumeControlViewModel
    {
        #region Properties

        public ObservableCollection<CollectionViewModel> Collections { get; set; } = new();

        /// <summary>
        /// Only second-level nodes (volumes) are collected. A collection's own check state is
        /// ignored.
        /// </summary>
        public List<int> SelectedIds
        {
            get
            {
                var result = new List<int>();
                if (Collections == null) return result;
                
                foreach (var item in Collections)
                {
                    foreach(var item2 in item.SubCategories)
                    {
                        if (item2.IsChecked != null)
                        {
                            if (item2.IsChecked.Value)
                            {
                                result.Add(item2.Id);
                            }
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Returns the checked volume names joined by commas, or the translated "NoVolumesSelected"
        /// text when none are checked.
        /// </summary>
        public string SelectedItems
        {
            get
            {
                if (Collections == null)
                    return TranslationHelper.GetString("NoVolumesSelected");

                var result = new List<string>();
                foreach (var item in Collections)
                {
                    foreach (var item2 in item.SubCategories)
                    {
                        if (item2.IsChecked != null)
                        {
                            if (item2.IsChecked.Value)
                            {
                                result.Add(item2.Name);
                            }
                        }
                    }
                }

                if (result.Count == 0)
                {
                    return TranslationHelper.GetString("NoVolumesSelected");
                }

                return string.Join(",", result);
            }
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// selected is a comma-separated list of volume ids, such as "3,7". Null or empty selects
        /// nothing, and a part that is not an integer makes int.Parse throw FormatException.
        /// </summary>
        public void Populate(string selected)
        {
           var volIds = new List<int>();
            if (!string.IsNullOrEmpty(selected))
                volIds = selected.Split(',').Select(int.Parse).ToList();
            
            Collections = new ObservableCollection<CollectionViewModel>();
            ICollectionVolumeCache cache = ServiceLocator.Instance.CollectionVolumeCache;

            // Entries with ParentId -1 become collections, and entries whose ParentId equals a
            // collection's Id become its volumes. Only these two levels are built.
            foreach (var collection in cache.CollectionVolume.Where(x=>x.Value.ParentId==-1))
            {          
                var collectionVm = new CollectionViewModel(null);
                collectionVm.Name = collection.Value.Name;
                collectionVm.Id = collection.Value.Id;
                collectionVm.IsChecked = false;
                collectionVm.ItemType = CollectionItemType.Collection;

                foreach (var volume in cache.CollectionVolume.Where(x=>x.Value.ParentId==collection.Value.Id))
                {
                    // The collection is passed in so that checking this volume updates the
                    // collection's state.
                    var volumeVm = new CollectionViewModel(collectionVm);
                    volumeVm.Name = volume.Value.Name;
                    volumeVm.IsChecked = false;
                    volumeVm.ItemType = CollectionItemType.Volume;
                    volumeVm.Id = volume.Value.Id;

                    // add sub-sub category to sub category
                    collectionVm.SubCategories.Add(volumeVm);
                }

                Collections.Add(collectionVm);
            }

            // Everything is unchecked first, then only the listed ids are checked. Each check
            // recomputes its collection as true or indeterminate.
            Reset();

            foreach (var it in Collections)
            {
                foreach (var it2 in it.SubCategories)
                {
                    if (volIds.IndexOf(it2.Id) != -1)
                        it2.IsChecked = true;
                }
            }
        }

        public void Reset()
        {
            if (Collections == null)
                return;

            foreach (var it in Collections)
            {
                it.IsChecked = false;
            }
        }
        #endregion
    }
}
