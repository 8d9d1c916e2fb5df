using System.Windows.Markup;

namespace Helium.App.Helpers;

/// <summary>
/// The translated text of a key in the casing asked for (`{helpers:Translation Apply, StringCasing=Upper}`).
/// </summary>
public class TranslationExtension(string key) : MarkupExtension
{
    [ConstructorArgument("key")]
    public string Key { get; set; } = key;

    public StringCasing StringCasing { get; set; } = StringCasing.Normal;

    public override object ProvideValue(IServiceProvider serviceProvider) => TranslationHelper.GetString(Key, StringCasing);
}
