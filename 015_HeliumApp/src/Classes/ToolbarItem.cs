using Telerik.Windows.Controls;

namespace Helium.App.Classes;

/// <summary>
/// Toolbar entry. Change notification comes from Telerik's ViewModelBase, which takes the property
/// name from the lambda.
/// </summary>
public class ToolbarItem : ViewModelBase
{
    #region Private Fields

    private string _caption;

    private ToolbarButtonColor _toolbarButtonColor;

    #endregion Private Fields

    #region Public Properties

    /// <summary>
    /// Gets or sets the Caption property.
    /// <c>string</c> Caption.
    /// </summary>
    public string Caption
    {
        get { return this._caption; }
        set
        {
            this._caption = value;
            OnPropertyChanged(() => this.Caption);
        }
    }

    /// <summary>
    /// Gets or sets the ToolbarCommand property.
    /// <c>ToolbarCommand</c> ToolbarCommand.
    /// </summary>
    public ToolbarCommand ToolbarCommand { get; set; }

    /// <summary>
    /// Gets or sets the ToolbarButtonColor property.
    /// <c>ToolbarButtonColor</c> ToolbarButtonColor.
    /// </summary>
    public ToolbarButtonColor ToolbarButtonColor
    {
        get { return _toolbarButtonColor; }
        set
        {
            this._toolbarButtonColor = value;
            OnPropertyChanged(() => this.ToolbarButtonColor);
        }
    }

    #endregion Public Properties
}
