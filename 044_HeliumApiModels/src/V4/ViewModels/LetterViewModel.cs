/*
 * Holds a list of letter strings under Letters.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.V4.ViewModels
{
    public class LetterViewModel
    {
        public List<string> Letters { get; set; }
    }
}
