/*
 * Exposes Next and Previous commands that only forward to GoNextAction and GoBackAction. A command
 * does nothing while its delegate is unset. The wizard window attaches these delegates in its
 * constructor.
 */
using System;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Types;
using Helium.Downloading;
using Telerik.Windows.Controls;

namespace Helium.App.Features.CDRipperDownload;

public class CdRipperDownloadWindowVm : ViewModelBase
{
    public Action GoNextAction { get; set; }
    public Action GoBackAction { get; set; }
    
    public RelayCommand NextCommand { get; set; }
    public RelayCommand PreviousCommand { get; set; }

    public CdRipperDownloadWindowVm()
    {
        NextCommand = new RelayCommand(_ =>
        {
            GoNextAction?.Invoke();
        });
        PreviousCommand = new RelayCommand(_ =>
        {
            GoBackAction?.Invoke();
        });
    } 

}
