/*
 * Pairs a field name with a braced placeholder and an optional type.
 */
namespace Helium.FilenameToTag;

public class TemplateField
{
    public TemplateField(string name, string val, Type datatype)
    {
        Name = name;
        // An input such as "track" is stored as "{{track}}".
        Value = "{{" + val + "}}";
        DataType = datatype;
    }

    public string Name { get; set; }
    public string Value { get; set; }
    public Type? DataType { get; set; }
}
