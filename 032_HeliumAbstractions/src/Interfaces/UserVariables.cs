/*
 * Holds a name-to-value map and replaces each name with its value wherever it occurs in a string.
 * SetVariables must run before ApplyVariables, because the map is null until then. The dictionary
 * passed in is stored and returned as the same reference.
 */
using System;
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces
{
    public class UserVariables : IUserVariables
    {
        #region Properties

        Dictionary<string,string> _variables { get; set; }
        
        #endregion

        public string ApplyVariables(string source)
        {
            if (source == null)
                return null;
            
            var returns = source;
            
            // Keys are replaced one after another on the running result, so a value that contains
            // a later key is replaced again. For example, with "%a"→"%b" and "%b"→"x", "%a"
            // becomes "x" when "%a" is visited first.
            foreach (var variable in _variables.Keys)
            {
                returns = returns.Replace(variable, _variables[variable]);
            }

            return returns;
        }

        public void SetVariables(Dictionary<string, string> data)
        {
            _variables = data;
        }

        public Dictionary<string, string> GetVariables()
        {
            return _variables;
        }
    }
}
