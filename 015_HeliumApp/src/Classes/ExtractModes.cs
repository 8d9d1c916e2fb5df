/*
 * Names eight extraction modes, numbered from zero in declaration order.
 */
namespace Helium.App.Classes;

public enum ExtractModes
{
	Remix,
	Subtitle,
	ArtistDashTitle,
	ArtistSlashTitle,
	TitleDashArtist,
	TitleSlashArtist,
	RemixSubtitle,
	ArtistTitleFeat
}
