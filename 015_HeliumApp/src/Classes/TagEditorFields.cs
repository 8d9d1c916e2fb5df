/*
 * Holds the settings of one tag editor field (a tag, a span flag and a span size) and reports each
 * change through PropertyChanged so listeners can refresh.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Helium.App.Models.Properties;

namespace Helium.App.Classes;

public class TagEditorFields : INotifyPropertyChanged
{
    #region Private Members

    private string _tag;
    private bool _span;
    private int _spanSize;

    #endregion Private Members

    #region Public Properties

    public string Tag
    {
        get => _tag;
        set
        {
            _tag = value;
            // Every assignment raises the event, even when the new value equals the old one.
            OnPropertyChanged();
        }
    }

    public bool Span
    {
        get { return _span; }
        set
        {
            _span = value;
            OnPropertyChanged();
        }
    }

    public int SpanSize
    {
        get { return _spanSize; }
        set { 
            _spanSize = value;
            OnPropertyChanged();
        }
    }

    public string DisplayName
    {
        get
        {
            // Worked out from Tag on each read; it has no backing field and raises no change event
            // of its own.
            return TagEditorConstants.GetControlName(Tag);
        }
    }

    #endregion Public Properties

    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
