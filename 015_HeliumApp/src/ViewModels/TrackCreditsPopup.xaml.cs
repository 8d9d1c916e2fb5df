/*
 * Declares an immutable record holding a credited person's artist id, name and separator flag.
 */
using System.Windows;
using Helium.App.Models.Classes;

namespace Helium.App.ViewModels
{
    public sealed record TrackCreditPerson(int ArtistId, string Name, bool HasSeparator);
}
