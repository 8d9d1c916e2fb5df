/*
 * Counts from an album picture move: moved, skipped, and failed.
 */
namespace Helium.Business.Interfaces;

public record AlbumPictureMoveResult(int Moved, int SkippedMissingFolder, int Failed);
