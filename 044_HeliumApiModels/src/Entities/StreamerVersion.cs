/*
 * Pairs a product name with its version string.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Entities;

public class StreamerVersion
{
	public string ProductName { get; set; }
	public string Version { get; set; }
}
