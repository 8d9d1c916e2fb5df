/*
 * Holds a fully parsed color theme as WPF colors: the Telerik entries and PlayingTrackColor are
 * nullable and may be absent, while the background, accent and tick colors always carry a value,
 * alongside a flag marking light themes.
 */
namespace Helium.App.Models;

/// <summary>
/// As a positional record it gets value equality, so two definitions with identical colors and
/// IsLight compare equal.
/// </summary>
public record ColorThemeDefinition(
    System.Windows.Media.Color? TelerikMain,
    System.Windows.Media.Color? TelerikPrimary ,
    System.Windows.Media.Color? TelerikAlternative,
    System.Windows.Media.Color? TelerikMouseOver,
    System.Windows.Media.Color? TelerikBasic,
    System.Windows.Media.Color? TelerikComplementary,
    System.Windows.Media.Color? TelerikStrong,
    System.Windows.Media.Color? TelerikAccentMain,
    System.Windows.Media.Color? TelerikSelected,
    System.Windows.Media.Color MainBg,
    System.Windows.Media.Color PrimaryBg,
    System.Windows.Media.Color AlternativeBg,
    System.Windows.Media.Color LsbBg,
    System.Windows.Media.Color ThumbnailBottomBg,
    System.Windows.Media.Color QteBg,
    System.Windows.Media.Color PrimaryAccent,
    System.Windows.Media.Color SecondaryAccent,
    System.Windows.Media.Color? PlayingTrackColor,
    System.Windows.Media.Color TickBgColor,
    bool IsLight);
