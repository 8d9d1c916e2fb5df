using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Helium.App.Models.Helpers;

namespace Helium.Models.Types
{
    /// <summary>
    /// A node of the music explorer tree: what it lists (NodeType, the root it hangs under, the
    /// child levels still to come in Structure), the query that fills it (Sql, Filter, OtherData),
    /// and its display state. Only IsExpanded, IsChecked and IsActive raise PropertyChanged.
    /// </summary>
    public class MusicExplorerNode : INotifyPropertyChanged
    {
        private bool _isExpanded;
        private bool _isChecked;
        private bool _isActive;

        public int Id { get; set; }
        public string Name { get; set; }
        public NodeType NodeType { get; set; }
        public NodeType RootNode { get; set; }
        public bool IsRoot { get; set; }
        public int SortOrder { get; set; }
        public string SortValue { get; set; }
        public string Path { get; set; }
        public string OtherData { get; set; }
        public string Filter { get; set; }
        public List<NodeType> Structure { get; set; }
        public SqlQueryBuilder Sql { get; set; }
        public ObservableCollection<MusicExplorerNode> Children { get; set; }
        public bool IsVisible { get; set; }
        public bool Expandable { get; set; }
        public bool IsCustomizable { get; set; }
        public string imageUrl { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
