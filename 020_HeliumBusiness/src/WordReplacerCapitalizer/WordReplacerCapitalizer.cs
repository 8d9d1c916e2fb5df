/*
 * Runs the text pipeline in order: word replacement, case change, custom capitalization, then user
 * variables, each step taking the previous step's output.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Types;

namespace Helium.Business.WordReplacerCapitalizer;

public class WordReplacerCapitalizer : IWordReplacerCapitalizer
{
    private IWordReplacer _wordReplacer;
    private ICapitalizer _capitalizer;
    private ICustomCapitalization _customCapitalization;
    private IUserVariables _userVariables;

    public WordReplacerCapitalizer(
        IWordReplacer wordReplacer,
        ICapitalizer capitalizer,
        ICustomCapitalization customCapitalization,
        IUserVariables userVariables
    )
    {
        _wordReplacer = wordReplacer;
        _capitalizer = capitalizer;
        _customCapitalization = customCapitalization;
        _userVariables = userVariables;
    }

    public string Process(string input, CapitalizationType capitalizationType)
    {
        // Custom spellings run after the general case change, so "IPHONE" produced by UpperCase
        // becomes a listed "iPhone" again. Variables run last, so their result does not pass
        // through the earlier steps.
        var result = _wordReplacer.Apply(input);
        result = _capitalizer.Apply(result, capitalizationType);
        result = _customCapitalization.Apply(result);
        result = _userVariables.ApplyVariables(result);
        return result;
    }
}
