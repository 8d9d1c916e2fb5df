// Stand-in for Telerik UI for WPF: RadRichTextBox and its document model (Telerik.Windows.Controls,
// Telerik.Windows.Documents.Model, .Documents.Layout, .Documents.FormatProviders(.Html)). A rich-text editor is a
// layout and editing engine: this is a plain stand-in. The document keeps its HTML text, which HtmlDataProvider
// moves between its Html property and the box's document; it lays out nothing, so selections are empty and the
// formatting commands have no text to act on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.Model
{
    /// <summary>
    /// Keeps a document as its HTML text plus a flat list of hyperlink range starts.
    /// HtmlDataProvider puts the HTML into a new RadDocument whenever its Html or RichTextBox
    /// changes, and copies the HTML back on DocumentContentChanged. Its loading flag stops each
    /// copy from starting the other. No command here changes a document's Html, so the HTML read
    /// back is the HTML that was loaded.
    /// </summary>
    public abstract class DocumentElement
    {
        public List<DocumentElement> Children { get; } = new List<DocumentElement>();

        public IEnumerable<T> EnumerateChildrenOfType<T>() where T : DocumentElement
        {
            foreach (DocumentElement child in Children)
            {
                if (child is T match)
                    yield return match;
                foreach (T inner in child.EnumerateChildrenOfType<T>())
                    yield return inner;
            }
        }
    }

    public class Inline : DocumentElement
    {
    }

    public class Span : Inline
    {
        public static readonly StylePropertyDefinition FontFamilyProperty = new StylePropertyDefinition("FontFamily");

        private readonly Dictionary<StylePropertyDefinition, StyleProperty> properties = new Dictionary<StylePropertyDefinition, StyleProperty>();

        public string Text { get; set; }

        /// <summary>The span's own value of a style property (cleared, it falls back to the document style).</summary>
        public StyleProperty GetStyleProperty(StylePropertyDefinition definition)
        {
            if (!properties.TryGetValue(definition, out StyleProperty property))
                properties[definition] = property = new StyleProperty(definition);
            return property;
        }
    }

    public class StylePropertyDefinition
    {
        public StylePropertyDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class StyleProperty
    {
        public StyleProperty(StylePropertyDefinition definition)
        {
            Definition = definition;
        }

        public StylePropertyDefinition Definition { get; }

        public object LocalValue { get; set; }

        public void ClearValue()
        {
            LocalValue = null;
        }
    }

    public abstract class AnnotationRangeStart : Inline
    {
    }

    public class HyperlinkRangeStart : AnnotationRangeStart
    {
        public HyperlinkInfo HyperlinkInfo { get; set; }
    }

    public class HyperlinkInfo
    {
        public string NavigateUri { get; set; }

        public bool IsAnchor { get; set; }
    }

    public class SpanProperties
    {
        public FontFamily FontFamily { get; set; }

        public Color ForeColor { get; set; }

        public Color UnderlineColor { get; set; }

        public double FontSize { get; set; }
    }

    public class StyleDefinition
    {
        public StyleDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public SpanProperties SpanProperties { get; } = new SpanProperties();
    }

    public class StyleRepository
    {
        private readonly Dictionary<string, StyleDefinition> styles = new Dictionary<string, StyleDefinition>();

        /// <summary>The style of that name (made on first use).</summary>
        public StyleDefinition this[string name]
        {
            get
            {
                if (!styles.TryGetValue(name, out StyleDefinition style))
                    styles[name] = style = new StyleDefinition(name);
                return style;
            }
        }
    }

    public static class RadDocumentDefaultStyles
    {
        public const string HyperlinkStyleName = "Hyperlink";
    }

    public class DocumentHistory
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class DocumentPosition
    {
        public Inline Inline { get; private set; }

        public void MoveToInline(Inline inline)
        {
            Inline = inline;
        }
    }

    /// <summary>The document's selection: the annotation ranges selected (the stand-in lays out no text boxes).</summary>
    public class DocumentSelection
    {
        private readonly List<AnnotationRangeStart> ranges = new List<AnnotationRangeStart>();

        public bool IsEmpty => ranges.Count == 0;

        /// <summary>
        /// The empty body selects nothing and leaves IsEmpty as it was, unlike Telerik, where
        /// SelectAll selects the whole document.
        /// </summary>
        public void SelectAll()
        {
        }

        public void Clear()
        {
            ranges.Clear();
        }

        public void SelectAnnotationRange(AnnotationRangeStart rangeStart)
        {
            ranges.Add(rangeStart);
        }

        public IEnumerable<InlineLayoutBox> GetSelectedBoxes()
        {
            return ranges.Select(r => new InlineLayoutBox(r));
        }
    }

    /// <summary>A document: its HTML text, styles, selection, caret and undo history.</summary>
    public class RadDocument : DocumentElement
    {
        public string Html { get; set; }

        public StyleDefinition Style { get; } = new StyleDefinition("Normal");

        public StyleRepository StyleRepository { get; } = new StyleRepository();

        public DocumentSelection Selection { get; } = new DocumentSelection();

        public DocumentPosition CaretPosition { get; } = new DocumentPosition();

        public DocumentHistory History { get; } = new DocumentHistory();

        /// <summary>The annotation ranges of type T that hold the inline.</summary>
        public IEnumerable<T> GetContainingAnnotationRanges<T>(Inline inline, bool includeEmpty) where T : AnnotationRangeStart
        {
            // Gives the inline itself when it is a T and nothing otherwise, unlike Telerik, which
            // looks for the ranges that enclose the inline.
            return inline is T range ? new[] { range } : Enumerable.Empty<T>();
        }
    }

    /// <summary>Edits a document outside a RadRichTextBox.</summary>
    public class RadDocumentEditor
    {
        public RadDocumentEditor(RadDocument document)
        {
            Document = document;
        }

        public RadDocument Document { get; }

        /// <summary>
        /// The empty body changes no style, unlike Telerik, where the named style is applied to the
        /// selection.
        /// </summary>
        public void ChangeStyleName(string styleName)
        {
        }
    }
}

namespace Telerik.Windows.Documents.Layout
{
    public class InlineLayoutBox
    {
        public InlineLayoutBox(Inline associatedInline)
        {
            AssociatedInline = associatedInline;
        }

        public Inline AssociatedInline { get; }
    }
}

namespace Telerik.Windows.Documents.FormatProviders
{
    public class SetupDocumentEventArgs : EventArgs
    {
        public SetupDocumentEventArgs(RadDocument document)
        {
            Document = document;
        }

        public RadDocument Document { get; }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    using Telerik.Windows.Controls;

    /// <summary>Binds HTML text to a RadRichTextBox: setting Html gives the box a new document, reading it gives the document's HTML.</summary>
    public class HtmlDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(
            nameof(Html), typeof(string), typeof(HtmlDataProvider),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((HtmlDataProvider)d).Load((string)e.NewValue)));

        public static readonly DependencyProperty RichTextBoxProperty = DependencyProperty.Register(
            nameof(RichTextBox), typeof(RadRichTextBox), typeof(HtmlDataProvider),
            new PropertyMetadata(null, (d, e) => ((HtmlDataProvider)d).Attach((RadRichTextBox)e.OldValue, (RadRichTextBox)e.NewValue)));

        private bool loading;

        public string Html
        {
            get { return RichTextBox?.Document?.Html ?? (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        public RadRichTextBox RichTextBox
        {
            get { return (RadRichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }

        public event EventHandler<SetupDocumentEventArgs> SetupDocument;

        private void Attach(RadRichTextBox oldBox, RadRichTextBox newBox)
        {
            if (oldBox != null)
                oldBox.DocumentContentChanged -= OnContentChanged;
            if (newBox != null)
            {
                newBox.DocumentContentChanged += OnContentChanged;
                Load((string)GetValue(HtmlProperty));
            }
        }

        private void Load(string html)
        {
            if (loading || RichTextBox == null)
                return;
            loading = true;
            var document = new RadDocument { Html = html };
            SetupDocument?.Invoke(this, new SetupDocumentEventArgs(document));
            RichTextBox.Document = document;
            loading = false;
        }

        private void OnContentChanged(object sender, EventArgs e)
        {
            if (loading)
                return;
            loading = true;
            SetCurrentValue(HtmlProperty, RichTextBox.Document.Html);
            loading = false;
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadInsertHyperlinkDialog
    {
        public ContentControl Owner { get; set; }
    }

    public enum DocumentLayoutMode
    {
        Flow,
        Paged,
        FlowNoWrap
    }

    /// <summary>The rich-text editor: holds a RadDocument and raises DocumentChanged when it is replaced.</summary>
    public class RadRichTextBox : Control
    {
        private RadDocument document = new RadDocument();

        public RadDocument Document
        {
            get { return document; }
            set
            {
                document = value ?? new RadDocument();
                DocumentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsReadOnly { get; set; }

        public bool IsSpellCheckingEnabled { get; set; }

        public DocumentLayoutMode LayoutMode { get; set; }

        public Color CaretColor { get; set; }

        public event EventHandler DocumentChanged;

        /// <summary>Raised when the text of the document is edited.</summary>
        public event EventHandler DocumentContentChanged;

        /// <summary>
        /// Like the other formatting commands, this only raises DocumentContentChanged. No text or
        /// formatting changes, unlike Telerik, which toggles the formatting of the selection.
        /// </summary>
        public void ToggleBold()
        {
            OnEdited();
        }

        public void ToggleItalic()
        {
            OnEdited();
        }

        public void ToggleUnderline()
        {
            OnEdited();
        }

        public void ClearFormatting()
        {
            OnEdited();
        }

        /// <summary>
        /// The range start is added at the end of the document's children, not at the caret or the
        /// selection as in Telerik.
        /// </summary>
        public void InsertHyperlink(HyperlinkInfo info)
        {
            var start = new HyperlinkRangeStart { HyperlinkInfo = info };
            document.Children.Add(start);
            OnEdited();
        }

        public void RemoveHyperlink()
        {
            if (document.CaretPosition.Inline is HyperlinkRangeStart start)
                document.Children.Remove(start);
            OnEdited();
        }

        /// <summary>The dialog the box opens to insert a hyperlink; its Owner is the window it opens over.</summary>
        public RadInsertHyperlinkDialog InsertHyperlinkDialog { get; } = new RadInsertHyperlinkDialog();

        /// <summary>
        /// Both undo-group methods do nothing here, while Telerik gathers the edits between them
        /// into one undo step.
        /// </summary>
        public void BeginUndoGroup()
        {
        }

        public void EndUndoGroup(string displayText)
        {
        }

        public void UpdateEditorLayout()
        {
            InvalidateVisual();
        }

        private void OnEdited()
        {
            DocumentContentChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
