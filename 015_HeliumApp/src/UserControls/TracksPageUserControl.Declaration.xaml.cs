using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autofac;
using Helium.App.Dal;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.ViewModels;
using Helium.Core.Utils;
using BrateRix;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Exception = System.Exception;
using File = System.IO.File;
using OpenTK.Mathematics;


namespace Helium.App.UserControls
{
    public partial class TracksPageUserControl : HelpBaseUserControl, IEventListener, ITracksPage, IMusicExplorerTrackList, IActiveView, IRefresh, ISelectFile, 
        IStatusbar, IContentUnloader
    {
    }
}
