/*
 * Holds a plain list of letter strings.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class LetterViewModel
    {
        public List<string> Letters { get; set; }
    }
}
