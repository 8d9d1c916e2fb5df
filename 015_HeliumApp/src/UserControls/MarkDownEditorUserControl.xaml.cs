/*
 * Hosts a markdown text editor with formatting buttons and a preview pane that can be toggled.
 * Every text change copies the box text, passed through GeneralAppHelpers.FixMarkdownBreaks, into
 * the Review property of a private view model that serves as the control's DataContext; SetIsLight
 * sets that model's IsLight. The buttons wrap the current selection in markdown markers, the clear
 * button converts the whole text with HtmlToMarkdownConverter, and the preview toggle collapses or
 * restores the preview column while keeping its last width.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Binding source for the editor; both setters raise change notification on every assignment,
    /// even when the value is unchanged.
    /// </summary>
    public class MarkdownEditorViewModel() : ViewModelBase
    {
        private bool _isLight;

        public bool IsLight
        {
            get => _isLight;
            set
            {
                _isLight = value;
                OnPropertyChanged(() => IsLight);
            }
        }

        private string _review;
        public string Review
        {
            get => _review;
            set
            {
                _review = value;
                OnPropertyChanged("Review");
            }
        }
    }

    public partial class MarkDownEditorUserControl
    {
        /// <summary>
        /// False until the preview is first shown, which gives it a one-star width; later shows
        /// restore _previousPreviewWidth instead.
        /// </summary>
        bool _hasBeenShown;
        private readonly MarkdownEditorViewModel _viewModel = new();
        private GridLength _previousPreviewWidth = new (1, GridUnitType.Star);

        public MarkDownEditorUserControl()
        {
            InitializeComponent();

            DataContext = _viewModel;
        }

        public void SetIsLight(bool isLight)
        {
            _viewModel.IsLight = isLight;
        }

        public string EditText
        {
            get => ReviewTb.Text;
        }

        public void SetEditText(string source)
        {
            ReviewTb.Text = source;
        }

        private void ReviewTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Review is rebuilt from the whole text on every change, so SetEditText and the clear
            // button refresh it too.
            _viewModel.Review = GeneralAppHelpers.FixMarkdownBreaks(ReviewTb.Text);
        }

        private static string FormatString(string source, string prefix, string suffix)
        {
            return prefix + source + suffix;
        }

        private void ApplyMdCode(string prefix, string suffix)
        {
            // With no selection nothing is inserted, so the formatting buttons need selected text.
            if (ReviewTb.SelectionLength <= 0)
            {
                return;
            }

            var prevStart = ReviewTb.SelectionStart;
            var oldText = ReviewTb.SelectedText;
            // Replacing SelectedText and then resetting start and length keeps the wrapped text
            // selected; selecting abc and pressing bold gives **abc** with a selection length of
            // 3+2+2=7.
            ReviewTb.SelectedText = FormatString(oldText, prefix, suffix);
            ReviewTb.SelectionStart = prevStart;
            ReviewTb.SelectionLength = oldText.Length + prefix.Length + suffix.Length;
            ReviewTb.Focus();
        }

        private void BoldButton_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyMdCode("**", "**");
        }

        private void ItalicButton_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyMdCode("*", "*");
        }

        private void UnderlineButton_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyMdCode("__", "__");
        }

        private void H1Button_OnClick(object sender, RoutedEventArgs e)
        {
            // Headings use a prefix only, inserted before the selection wherever it starts.
            ApplyMdCode("# ", "");
        }

        private void H2Button_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyMdCode("## ", "");
        }

        private void H3Button_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyMdCode("### ", "");
        }

        private void ClearFormattingButton_OnClick(object sender, RoutedEventArgs e)
        {
            var text = ReviewTb.Text;
            ReviewTb.Text = HtmlToMarkdownConverter.Convert(text);
        }

        private void TogglePreview_OnClick(object sender, RoutedEventArgs e)
        {
            if (PreviewToggle.IsChecked == true)
            {
                if (!_hasBeenShown)
                {
                    PreviewColumn.Width = new GridLength(1, GridUnitType.Star);
                    _hasBeenShown = true;
                }
                else
                {
                    PreviewColumn.Width = _previousPreviewWidth;
                }

                GridSplitter.Visibility = Visibility.Visible;
            }
            else
            {
                // The width is saved before collapsing, so a size the user set with the splitter
                // comes back on the next show.
                _previousPreviewWidth = PreviewColumn.Width;
                PreviewColumn.Width = new GridLength(0);
                GridSplitter.Visibility = Visibility.Collapsed;
            }
        }
    }
}
