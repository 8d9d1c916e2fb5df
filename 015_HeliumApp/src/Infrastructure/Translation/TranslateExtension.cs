using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Helium.App.Infrastructure.Translation;

//The TranslateExtension class is used to bind a UI Element with a translation resource
public class TranslateExtension(string key) : MarkupExtension
{
    private string _key = key;

    [ConstructorArgument("key")]
    public string Key
    {
        get => _key;
        set => _key = value;
    }

    /// <summary>
    /// Returns a binding rather than text, so the target follows TranslationData.Value; each markup
    /// use creates its own source.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var translate_binding = new Binding("Value")
        {
            Source = new TranslationData(_key)
        };

        return translate_binding.ProvideValue(serviceProvider);
    }
}
