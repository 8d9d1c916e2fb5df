/*
 * A folder template, made of a sequence of fields.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces.TagToFilename
{
    public interface IFolder
    {
        IEnumerable<IField> Fields {get;set;}
    }
}
