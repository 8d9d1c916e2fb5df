/*
 * Opt-in serialization means Json.NET writes only the three JsonProperty-marked settings: opacity,
 * blur and picture mode.
 */
using Newtonsoft.Json;

using Helium.Models;

namespace Helium.App.Models.Types
{
	[JsonObject( MemberSerialization.OptIn)]
	public class BackgroundPictureOptions
	{
		[JsonProperty] public double Opacity { get; set; }
		[JsonProperty] public double Blur { get; set; }
		[JsonProperty] public BackgroundPictureModes PictureOptions { get; set; }
	}
}
