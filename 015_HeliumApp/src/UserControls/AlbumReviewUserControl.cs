/*
 * Keeps an album review for display in a WPF user control whose DataContext is its view model.
 * SetData hands text to the view model, and the Review setter converts HTML to Markdown before
 * raising the change notification the binding listens for.
 */
using System.Windows.Controls;
using Helium.App.Classes;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public class AlbumReviewUserControlViewModel : ViewModelBase
{
    #region Private Members

    private string _review;

    #endregion

    #region Constructors / Destructors

    public AlbumReviewUserControlViewModel()
    {
    }

    #endregion

    #region Public Properties

    public string Review
    {
        get { return _review; }
        set
        {
            // Text that IsHtml reports as HTML is stored converted; any other text is stored
            // unchanged.
            _review = HtmlToMarkdownConverter.IsHtml(value) ? HtmlToMarkdownConverter.Convert(value) : value;
            OnPropertyChanged(nameof(Review));
        }
    }

    #endregion
}

/// <summary>
///     Interaction logic for AlbumReviewUserControl.xaml
/// </summary>
public partial class AlbumReviewUserControl : UserControl
{
    #region Private Members

    private readonly AlbumReviewUserControlViewModel _viewModel = new();

    #endregion

    #region Constructors / Destructors

    public AlbumReviewUserControl()
    {
        InitializeComponent();
        DataContext = _viewModel;
    }

    #endregion

    public void SetData(string data)
    {
        _viewModel.Review = data;
    }
}
