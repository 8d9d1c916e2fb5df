namespace Helium.App.UserControls
{
    /// <summary>
    /// A file or folder dragged inside the program ("DraggedData"); the add-folders window takes the folders among them.
    /// </summary>
    public class FileSystemInfoWrapper
    {
        public string Path { get; set; }
    }
}
