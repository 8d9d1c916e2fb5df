/*
 * Pairs a track view model with an optional album view model that defaults to null.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

public sealed record AiTagSource(TrackViewModel Track, AlbumViewModel? Album = null);
