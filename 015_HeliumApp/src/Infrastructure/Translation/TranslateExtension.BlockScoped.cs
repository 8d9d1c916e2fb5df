/*
 * XAML markup extension that turns a key into a binding to the Value of a new TranslationData for
 * that key, so the bound text refreshes when the language changes.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Helium.App.Infrastructure.Translation {
    public class TranslateExtension : MarkupExtension {
        private string _key;

        public TranslateExtension(string key) {
            _key = key;
        }

        /// <summary>
        /// Lets XAML serialization map the property back to the constructor argument.
        /// </summary>
        [ConstructorArgument("key")]
        public string Key {
            get { return _key; }
            set { _key = value; }
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            var binding = new Binding("Value");
            binding.Source = new TranslationData(_key);

            return binding.ProvideValue(serviceProvider);
        }
    }
}
