/*
 * Looks up the stored picture path of one artist, album or label, chosen by the id bound to the
 * matching parameter.
 */
namespace Helium.Api.Dal.Core.V4.sql;

public static class ImageDataAccessSql
{
    public static string ArtistImagePath()
    {
        return "SELECT ArtistPicturePath FROM tblArtists WHERE Artist_ID = @artistid";
    }

    public static string AlbumImagePath()
    {
        return "SELECT AlbumPicturePath FROM tblAlbums WHERE Album_ID = @albumid";
    }

    public static string LabelImagePath()
    {
        return "SELECT LabelPicturePath FROM tblLabels WHERE Label_ID = @labelid";
    }
}
