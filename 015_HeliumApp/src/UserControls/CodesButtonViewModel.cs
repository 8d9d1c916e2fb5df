/*
 * Exposes the shared tag-to-filename menu items and a command that forwards a chosen code string
 * to InvokerAction, which the owner sets.
 */
using Helium.App.Features.TagToFilename.Helpers;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.Business.Interfaces;
using System;
using System.Collections.ObjectModel;

namespace Helium.App.UserControls
{
   public sealed class CodesButtonViewModel : Telerik.Windows.Controls.ViewModelBase
   {
      #region Public Properties

      public Action<string> InvokerAction
      {
         get;
         set;
      }
      #endregion

      public ObservableCollection<MenuItem> VariableItems { get; set; }

      public CodesButtonViewModel()
      {
         VariableItems = TagToFilenameHelper.MenuItems;
         OnPropertyChanged(() => VariableItems);

         // The parameter is cast to string, so a non-string value makes the command throw. When
         // InvokerAction is unset, the command does nothing.
         AddCodeCommand = new RelayCommand(o =>
         {
            var code = (string)o;
            InvokerAction?.Invoke(code);
         });
      }

      #region Commands

      public RelayCommand AddCodeCommand { get; }
      #endregion
   }
}
