// Stand-in for HtmlTextBlock: a TextBlock whose Html text is shown as inlines. <b>/<strong> make
// bold, <i>/<em> italic, <u> underline, <a href> a link that opens in the browser, <br> and the end
// of <p>/<div>/<li> a line break; other tags are dropped with their text kept, and character
// entities are decoded.
using System;
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;

namespace HtmlTextBlock
{
    public class HtmlTextBlock : System.Windows.Controls.TextBlock
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(
            nameof(Html), typeof(string), typeof(HtmlTextBlock), new PropertyMetadata(null, OnHtmlChanged));

        private static readonly Regex Token = new Regex(@"<(/?)([a-zA-Z0-9]+)([^>]*)>|([^<]+)", RegexOptions.Compiled);
        private static readonly Regex Href = new Regex(@"href\s*=\s*[""']([^""']*)[""']", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public HtmlTextBlock()
        {
            TextWrapping = TextWrapping.Wrap;
        }

        public string Html
        {
            get => (string)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = (HtmlTextBlock)d;
            block.Inlines.Clear();
            block.Inlines.Add(Parse(e.NewValue as string ?? string.Empty));
        }

        /// <summary>Builds the inlines into a span; each open tag starts a nested span that its close tag ends.</summary>
        private static Span Parse(string html)
        {
            var root = new Span();
            Span current = root;
            foreach (Match m in Token.Matches(html))
            {
                if (m.Groups[4].Success)
                {
                    string text = WebUtility.HtmlDecode(Regex.Replace(m.Groups[4].Value, @"\s+", " "));
                    current.Inlines.Add(new Run(text));
                    continue;
                }

                bool closing = m.Groups[1].Value == "/";
                string tag = m.Groups[2].Value.ToLowerInvariant();
                if (tag == "br")
                {
                    current.Inlines.Add(new LineBreak());
                    continue;
                }

                if (closing)
                {
                    if (tag is "p" or "div" or "li")
                    {
                        current.Inlines.Add(new LineBreak());
                    }
                    else if (current != root && tag is "b" or "strong" or "i" or "em" or "u" or "a")
                    {
                        current = (Span)current.Parent;
                    }

                    continue;
                }

                Span span = tag switch
                {
                    "b" or "strong" => new Bold(),
                    "i" or "em" => new Italic(),
                    "u" => new Underline(),
                    "a" => Link(Href.Match(m.Groups[3].Value).Groups[1].Value),
                    _ => null
                };
                if (span != null)
                {
                    current.Inlines.Add(span);
                    current = span;
                }
            }

            return root;
        }

        private static Span Link(string href)
        {
            var link = new Hyperlink();
            if (Uri.TryCreate(href, UriKind.Absolute, out Uri uri))
            {
                link.NavigateUri = uri;
                link.RequestNavigate += (_, e) => Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }

            return link;
        }
    }
}
