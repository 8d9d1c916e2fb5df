/*
 * Declares the database view a script receives: List collections of albums, artists and tracks,
 * updates to album and artist pictures and paths, the active user id, string quoting, and adding
 * files.
 */
using System.Collections.Generic;
using NeonScripting.Models;

namespace NeonScripting;

public interface INeonScriptDatabase
{
    List<NeonScriptAlbum> Albums { get; }
    List<NeonScriptArtist> Artists { get; }
    List<NeonScriptTrack> Tracks { get; }
    void UpdateArtistPicture(NeonScriptArtist artist, string filename);
    void UpdateAlbumPicture(NeonScriptAlbum album, string filename);
    void UpdateAlbumPath(NeonScriptAlbum album, string path);
    string SuggestedAlbumPath(NeonScriptAlbum album, bool fromFile);
    int ActiveUserId { get; }
    string QuotedString(string data);
    void AddFiles(List<string> filesToAdd);
}
