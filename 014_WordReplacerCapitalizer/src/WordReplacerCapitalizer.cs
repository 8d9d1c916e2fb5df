/*
 * Runs text through three steps in a fixed order: word replacement, then the chosen general
 * capitalization, then custom capitalization of listed terms, each taking the previous step's
 * output.
 */
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;

namespace WordReplacerCapitalizer
{
    public class WordReplacerCapitalizer : IWordReplacerCapitalizer
    {
        private IWordReplacer _wordReplacer;
        
        private ICapitalizer _capitalizer;

        private ICustomCapitalization _customCapitalization;

        public WordReplacerCapitalizer(IWordReplacer wordReplacer, ICapitalizer capitalizer, ICustomCapitalization customCapitalization)
        {
            _wordReplacer = wordReplacer;
            _capitalizer = capitalizer;
            _customCapitalization = customCapitalization;
        }
        
        public string Process(string input, CapitalizationType capitalizationType)
        {
            string processedString = _wordReplacer.Apply(input);

            processedString = _capitalizer.Apply(processedString, capitalizationType);

            // Running this step last lets listed terms keep their exact casing even after
            // Uppercase or Lowercase changed them.
            processedString = _customCapitalization.Apply(processedString);

            return processedString;
        }
    }
}
