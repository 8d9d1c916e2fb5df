/*
 * A XAML markup extension: {Translate SomeKey} becomes a binding to the Value property of a new
 * TranslationData for that key. Because TranslationData raises PropertyChanged on a language
 * change, the bound target re-reads the text without any further code.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Helium.App.Infrastructure.Translation
{
    public class TranslateExtension : MarkupExtension
    {
        private string _key;

        public TranslateExtension(string key)
        {
            _key = key;
        }

        /// <summary>
        /// Tells XAML serialization that Key maps back to the constructor's key argument.
        /// </summary>
        [ConstructorArgument("key")]
        public string Key
        {
            get => _key;
            set => _key = value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Each use in markup creates its own TranslationData, and each one registers its own
            // weak listener.
            Binding binding = new("Value") { Source = new TranslationData(_key) };
            return binding.ProvideValue(serviceProvider);
        }
    }
}
