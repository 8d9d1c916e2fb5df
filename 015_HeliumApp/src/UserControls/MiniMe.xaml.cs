/*
 * Enumerates the tracks, albums and artists modes; Tracks, as value zero, is the default.
 */
namespace Helium.App.UserControls;

public enum MiniMeModes
{
   Tracks,

   Albums,

   Artists
}
