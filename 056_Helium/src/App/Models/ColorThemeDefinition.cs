/*
 * One color theme as an immutable record: optional palette colors for the control library,
 * required background and accent colors, and a light-or-dark flag.
 */
using System.Windows.Media;

namespace Helium.App.Models;

public record ColorThemeDefinition(
	Color? TelerikMain,
	Color? TelerikPrimary,
	Color? TelerikAlternative,
	Color? TelerikMouseOver,
	Color? TelerikBasic,
	Color? TelerikComplementary,
	Color? TelerikStrong,
	Color? TelerikAccentMain,
	Color? TelerikSelected,
	Color MainBg,
	Color PrimaryBg,
	Color AlternativeBg,
	Color LsbBg,
	Color ThumbnailBottomBg,
	Color QteBg,
	Color PrimaryAccent,
	Color SecondaryAccent,
	Color? PlayingTrackColor,
	Color TickBgColor,
	bool IsLight
);
