/*
 * Describes one tag field: its property name, its placeholder wrapped in double braces (val "X"
 * gives "{{X}}"), and the type selecting its regex.
 */
using System;

namespace Helium.Business.StringToTag.Models
{
    public class TemplateField
    {

        public TemplateField(string name, string val, Type datatype)
        {
            Name = name;
            Value = "{{" + val + "}}";
            DataType = datatype;
        }

        public string Name { get; set; }
        public string Value { get; set; }
        public Type DataType { get; set; }
    }
}
