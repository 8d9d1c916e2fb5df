/*
 * Pairs a substring with the text that replaces it. StringToTag applies each pair in list order
 * with String.Replace, after all removals.
 */
namespace Helium.Business.StringToTag.Models
{
    public class ReplacementItem
    {
        #region Properties
        public string Original { get; set; }
        public string Replacement { get; set; }
        #endregion

        #region Constructor
        public ReplacementItem(string originalString, string replacementString)
        {
            Original = originalString;
            Replacement = replacementString;
        }
        #endregion
    }
}
