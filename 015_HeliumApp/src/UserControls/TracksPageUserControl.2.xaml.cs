using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autofac;
using Helium.App.AudioTagEditor;
using Helium.App.Browser;
using Helium.App.Business.AutoUpdater;
using Helium.App.Controls;
using Helium.App.Dal;
using Helium.App.ETL;
using Helium.App.ETL.Rippers;
using Helium.App.ETL.Rippers.Abstractions;
using Helium.App.Extensions;
using Helium.App.Infrastructure.Constants;
using Helium.App.Infrastructure.Dtos;
using Helium.App.Infrastructure.Enums;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Interfaces.Analytics;
using Helium.App.Infrastructure.Interfaces.Configuration;
using Helium.App.Infrastructure.Interfaces.Dal;
using Helium.App.Infrastructure.Interfaces.Dal.Configuration;
using Helium.App.Infrastructure.Interfaces.Logging;
using Helium.App.Infrastructure.Interfaces.UserControls;
using Helium.App.Logging;
using Helium.App.MagicAlbumDetector;
using Helium.App.MachineLearning.External;
using Helium.App.Models;
using Helium.App.TagValueConverters;
using Helium.App.UserControls.EditAlbumUserControls;
using Helium.App.UserControls.Utils;
using Helium.App.Utils;
using Helium.App.ViewModels;
using Helium.App.Windows;
using Helium.App.Windows.AddTracksToPlaylistWindows;
using Helium.App.Windows.Shared;
using Helium.App.Win32;
using Helium.Core.Converters;
using Helium.Core.Extensions;
using Helium.Dal.Core.Abstractions.Entities.Extensions;
using Helium.Business.Exceptions;
using Helium.Core.Utils;
using WeltaVan.Custom;
using WeltaVan.Custom.Interfaces;
using BrateRix;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Input;
using Exception = System.Exception;
using WeltaVan.Context;
using BrateRix.Cache.Interfaces;
using BrateRix.Models;
using File = System.IO.File;
using OpenTK.Mathematics;
using WeltaVan.Custom.Cache.Models;
using Helium.Core.Parsers.TagUpdateStratParser;
using WeltaVan.Custom.Cache.Interfaces;

namespace Helium.App.UserControls
{
    public partial class TracksPageUserControl : HelpBaseUserControl, IEventListener, ITracksPage, IMusicExplorerTrackList, IActiveView, IRefresh, ISelectFile, 
        IStatusbar, IContentUnloader
    {
    }
}
