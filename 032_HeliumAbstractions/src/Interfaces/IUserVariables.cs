/*
 * Declares a store of named string variables and applies them to a source string.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces;

public interface IUserVariables {
    string ApplyVariables(string source);
    void SetVariables(Dictionary<string, string> data);
    Dictionary<string, string> GetVariables();
}
