using Telerik.Windows.Controls;

namespace Helium.App.Helpers;

/// <summary>
///     Represents the details of a drag-and-drop operation over a RadGridView.
/// </summary>
public class DropIndicationDetails : ViewModelBase
{
  /// <summary>
  /// Setters raise PropertyChanged only when the value actually changes, so bindings are not
  /// refreshed for repeated drag-over events on the same item.
  /// </summary>
  private object _currentDraggedItem;
  private DropPosition _currentDropPosition;
  private object _currentDraggedOverItem;
  private string _dragVerb;

  /// <summary>
  ///     Gets or sets the grid view that is the source of the drag operation.
  /// </summary>
  public RadGridView SourceGridView { get; set; }

  /// <summary>
  ///     Gets or sets the item currently being dragged over.
  /// </summary>
  public object CurrentDraggedOverItem
  {
    get => _currentDraggedOverItem;
    set
    {
      // This compares object references, so a distinct but equal item still counts as a change.
      if (_currentDraggedOverItem != value)
      {
        _currentDraggedOverItem = value;
        OnPropertyChanged("CurrentDraggedOverItem");
      }
    }
  }

  /// <summary>
  ///     Gets or sets the drop index in the target grid view.
  /// </summary>
  public int DropIndex { get; set; }

  /// <summary>
  ///     Gets or sets the current drop position relative to the target item.
  /// </summary>
  public DropPosition CurrentDropPosition
  {
    get => _currentDropPosition;
    set
    {
      if (_currentDropPosition != value)
      {
        _currentDropPosition = value;
        OnPropertyChanged("CurrentDropPosition");
      }
    }
  }

  /// <summary>
  ///     Gets or sets the item currently being dragged.
  /// </summary>
  public object CurrentDraggedItem
  {
    get => _currentDraggedItem;
    set
    {
      if (_currentDraggedItem != value)
      {
        _currentDraggedItem = value;
        OnPropertyChanged("CurrentDraggedItem");
      }
    }
  }

  /// <summary>
  ///     Gets or sets the drag verb associated with the drag operation (Move or Copy).
  /// </summary>
  public string DragVerb
  {
    get => _dragVerb;
    set
    {
      if (_dragVerb != value)
      {
        _dragVerb = value;
        OnPropertyChanged("DragVerb");
      }
    }
  }
}
