/*
 * Pairs a library album with an integer score; nothing here computes or compares that score.
 */
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.Features.ReRipper.Models;

public class ScoredHeliumAlbum(int score, HeliumAlbum album)
{
    public int Score { get; set; } = score;
    public HeliumAlbum Album { get; set; } = album;
}
