/*
 * Turns command-line arguments into the set of audio files queued at startup. It keeps only the
 * arguments the supported-extension check accepts and stores them in global state.
 */
using System;
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.App.Infrastructure.Startup
{
	public class FileArguments : IFileArguments
	{
		private readonly IImLog _logger;
		private readonly IGlobalState _globalState;
		private readonly ISupportedFileExtensions _supportedFileExtensions;

		public FileArguments(IImLog logger, IGlobalState globalState, ISupportedFileExtensions supportedFileExtensions)
		{
			_logger = logger;
			_globalState = globalState;
			_supportedFileExtensions = supportedFileExtensions;
		}
		public void Init(string[] arguments)
		{
			try
			{
				_logger.Info("****ARGS: " + string.Join(",", arguments));

                // With no arguments, QueuedFiles is left unchanged; with arguments but no audio
                // files, it becomes an empty set. The HashSet drops duplicate paths.
                if (arguments.Length > 0)
				{
					var hs = new HashSet<string>();
					foreach (var argument in arguments)
					{
						if (_supportedFileExtensions.IsValidAudioFile(argument))
						{
							hs.Add(argument);
						}
					}
                    _globalState.QueuedFiles = hs;
				}
			}
			catch (Exception exception)
			{
				// Errors are logged and swallowed so argument handling never stops startup.
				_logger.Error("Startup err:" + exception.Message);
			}
		}
	}
}
