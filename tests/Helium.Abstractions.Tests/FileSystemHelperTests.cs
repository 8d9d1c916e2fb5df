using System.IO;
using Helium.Utils;

namespace Helium.Abstractions.Tests;

/// <summary>
/// Path rules of the library scan: disc folders of one album (CD1, CD2, ...) count as the same
/// album (backslash paths), and a folder plus a file name gives the file (platform separator).
/// </summary>
public class FileSystemHelperTests
{
    [Theory]
    [InlineData(@"C:\Music\Album\CD1", @"C:\Music\Album\CD2", true)]
    [InlineData(@"C:\Music\Album\Disc 1", @"C:\music\ALBUM\Disc 2", true)]
    [InlineData(@"C:\Music\Album\CD1", @"C:\Music\Other\CD2", false)]
    [InlineData(@"C:\Music\Album", @"C:\Music\Album", false)]
    [InlineData(@"C:\Music\Album\CD1", @"C:\Music\Album\Extra\CD2", false)]
    [InlineData(@"C:\Music\Alpha CD1", @"C:\Music\Beta CD2", false)]
    public void Disc_folders_of_one_album_are_the_same_album(string path1, string path2, bool same)
    {
        Assert.Equal(same, Helium.Core.Utils.FileSystemHelper.IsSameAlbumByPath(path1, path2));
    }

    [Fact]
    public void Folder_gets_one_trailing_separator_so_folder_plus_name_is_the_file()
    {
        var sep = Path.DirectorySeparatorChar;
        var folder = Path.Combine("music", "album");

        Assert.Equal(Path.Combine(folder, "01.mp3"), Helium.Core.Utils.FileSystemHelper.IncludeTrailingBackslash(folder) + "01.mp3");
        Assert.Equal(folder + sep, Helium.Core.Utils.FileSystemHelper.IncludeTrailingBackslash(folder + sep));
        Assert.Equal(folder, Helium.Core.Utils.FileSystemHelper.ExcludeTrailingBackslash(folder + sep + sep));
        Assert.Equal(string.Empty, Helium.Core.Utils.FileSystemHelper.IncludeTrailingBackslash(null));
        // The old Helium.Utils copy (Windows paths only), called as a string extension.
        Assert.Equal(@"C:\Music\", @"C:\Music".IncludeTrailingBackslash());
        Assert.Equal("4000-6000", Helium.Core.Utils.FileSystemHelper.IndexFolderName(4500));
    }
}
