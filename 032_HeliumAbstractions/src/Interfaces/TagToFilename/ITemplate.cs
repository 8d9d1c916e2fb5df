using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces.TagToFilename
{
    // Json model for the file and folder templates
    public interface ITemplate
    {
        /// <summary>
        /// One file part and an ordered list of folder parts form the full path.
        /// </summary>
        IFile File {get;set;}
        IEnumerable<IFolder> Folders {get;set;}
    }
}
