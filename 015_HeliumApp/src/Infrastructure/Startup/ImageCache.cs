/*
 * Points the picture cache at a folder per database. The connection data's hash becomes the last
 * segment of a path under the common application data folder; that path is stored in HeliumGlobal
 * and passed to the picture cache. Different connection data therefore yields a separate cache
 * folder.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Models;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using Helium.Dal.Core.Abstractions.Extensions;

namespace Helium.App.Infrastructure.Startup
{
	public class ImageCache : IImageCache
	{
		private readonly IImLog _logger;
		private readonly IConnectionData _connectionData;
		private readonly IPictureCache _pictureCache;

		public ImageCache(IImLog logger, IConnectionData connectionData, IPictureCache pictureCache)
		{
			_logger = logger;
			_connectionData = connectionData;
			_pictureCache = pictureCache;
		}
		public void Init()
		{
			var hash = _connectionData.GetHash();
			var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Northwind Labs", "cache", hash);
			_logger.Info("Picture cache: " + root);
			HeliumGlobal.Instance.ImageCacheRootFolder = root;
			// When no picture cache was injected, this call is skipped, but the root is still
			// recorded in HeliumGlobal.
			_pictureCache?.UpdateCacheRoot(root);
		}
	}
}
