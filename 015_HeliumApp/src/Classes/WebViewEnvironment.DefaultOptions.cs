/*
 * Lazily creates one WebView2 environment and returns that same instance on every later call.
 */
using System;
using System.Threading.Tasks;
using Helium.App.Models.Helpers;
using Microsoft.Web.WebView2.Core;

namespace Helium.App.Classes;

public static class WebViewEnvironment
{
	private static CoreWebView2Environment? _sharedEnvironment;

	public static async Task<CoreWebView2Environment> GetSharedEnvironmentAsync()
	{
		if (_sharedEnvironment == null)
		{
			var options = new CoreWebView2EnvironmentOptions();
			// A null browser folder makes WebView2 use the installed runtime, and user data goes
			// to the application's WebView folder.
			_sharedEnvironment = await CoreWebView2Environment.CreateAsync(null, TalrofenHelpers.WebViewFolder, options);
		}
		return _sharedEnvironment;
	}
}
