/*
 * Holds a description and a comment as a bindable pair; each setter stores the value and raises a
 * change notification for that property so bound views refresh.
 */
using System.Linq.Expressions;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using ZalreLia.Abstractions;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Editing
{
    public class AteCommentItem : ViewModelBase
    {
        private string _comment;
        private string _description;

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                // Raised on every set, even when the value is unchanged.
                OnPropertyChanged(() => Description);
            }
        }

        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
                OnPropertyChanged(() => Comment);
            }
        }
    }
}
