/*
 * A file template, made of a sequence of fields.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces.TagToFilename
{
    public interface IFile
    {
        IEnumerable<IField> Fields {get;set;}
    }
}
