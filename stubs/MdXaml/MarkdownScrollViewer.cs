// Stand-in for MdXaml: MarkdownScrollViewer shows its Markdown text as a flow document. The
// document is built by the served Markdig.Wpf (Markdown.ToFlowDocument with its default
// pipeline); empty or null text shows an empty document.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MdXaml
{
    public class MarkdownScrollViewer : FlowDocumentScrollViewer
    {
        public static readonly DependencyProperty MarkdownProperty = DependencyProperty.Register(
            nameof(Markdown), typeof(string), typeof(MarkdownScrollViewer), new PropertyMetadata(null, OnMarkdownChanged));

        public string Markdown
        {
            get => (string)GetValue(MarkdownProperty);
            set => SetValue(MarkdownProperty, value);
        }

        private static void OnMarkdownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (MarkdownScrollViewer)d;
            string text = e.NewValue as string;
            viewer.Document = string.IsNullOrEmpty(text) ? new FlowDocument() : Markdig.Wpf.Markdown.ToFlowDocument(text);
        }
    }
}
