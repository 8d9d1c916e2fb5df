/*
 * Holds the wizard's Next and Previous commands; each only invokes its action, which the owning
 * window sets, and does nothing while that action is unset.
 */
using System;
using Helium.App.Infrastructure.Commands;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagDownloader
{
  public class TagDownloaderWindowVm : ViewModelBase
  {
    #region Properties

    public Action GoNextAction { get; set; }
    public Action GoBackAction { get; set; }
    public RelayCommand NextCommand { get; set; }
    public RelayCommand PreviousCommand { get; set; }

    #endregion Properties

    public TagDownloaderWindowVm()
    {
      NextCommand = new RelayCommand(_ => GoNextAction?.Invoke());
      PreviousCommand = new RelayCommand(_ => GoBackAction?.Invoke());
    }

  }
}
