using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CompiledBindings.WPF;
using Helium.App.Converters;
using Helium.App.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.UserControls;

[GeneratedCode("CompiledBindings.WPF", "7.0.4.0")]
internal class YearsPageUserControl_DataTemplate0 : CompiledBindings.WPF.IGeneratedDataTemplate
{
  private global::System.Windows.Controls.TextBlock textBlock1;
  private global::System.Windows.Controls.TextBlock textBlock2;

  public void Initialize(FrameworkElement rootElement)
  {
    this.textBlock1 = (global::System.Windows.Controls.TextBlock) rootElement.FindName("textBlock1");
    this.textBlock2 = (global::System.Windows.Controls.TextBlock) rootElement.FindName("textBlock2");
    rootElement.DataContextChanged += new DependencyPropertyChangedEventHandler(this.rootElement_DataContextChanged);
    if (rootElement.DataContext is HeliumYear dataContext)
      this.Bindings_rootElement.Initialize(this, dataContext);
  }

  public void Cleanup(FrameworkElement rootElement)
  {
    rootElement.DataContextChanged -= new DependencyPropertyChangedEventHandler(this.rootElement_DataContextChanged);
    this.Bindings_rootElement.Cleanup();
  }

  private void rootElement_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
    this.Bindings_rootElement.Cleanup();
    if (!(sender is FrameworkElement frameworkElement))
      return;
    if (frameworkElement.DataContext is HeliumYear dataContext)
      this.Bindings_rootElement.Initialize(this, dataContext);
  }

  private YearsPageUserControl_DataTemplate0.YearsPageUserControl_DataTemplate0_Bindings_rootElement Bindings_rootElement = new YearsPageUserControl_DataTemplate0.YearsPageUserControl_DataTemplate0_Bindings_rootElement();

  [GeneratedCode("CompiledBindings.WPF", "7.0.4.0")]
  private class YearsPageUserControl_DataTemplate0_Bindings_rootElement
  {
    private YearsPageUserControl_DataTemplate0 _targetRoot;
    private HeliumYear _dataRoot;
    private YearsPageUserControl_DataTemplate0.YearsPageUserControl_DataTemplate0_Bindings_rootElement.YearsPageUserControl_DataTemplate0_BindingsTrackings_rootElement _bindingsTrackings;

    public void Initialize(YearsPageUserControl_DataTemplate0 targetRoot, HeliumYear dataRoot)
    {
      this._targetRoot = targetRoot;
      this._dataRoot = dataRoot;
      this._bindingsTrackings = new YearsPageUserControl_DataTemplate0.YearsPageUserControl_DataTemplate0_Bindings_rootElement.YearsPageUserControl_DataTemplate0_BindingsTrackings_rootElement(this);
      this.Update();
      this._bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
    }

    public void Cleanup()
    {
      if (this._targetRoot == null)
        return;
      this._bindingsTrackings.Cleanup();
      this._dataRoot = (HeliumYear) null;
      this._targetRoot = (YearsPageUserControl_DataTemplate0) null;
    }

    public void Update()
    {
      HeliumYear heliumYear = this._dataRoot;
      this._targetRoot.textBlock1.FontSize = StyleHelper.GenreYearFontSize;
      this.Update0(heliumYear);
    }

    private void Update0(HeliumYear value)
    {
      this.Update0_Count(value);
      this.Update0_Year(value);
    }

    private void Update0_Year(HeliumYear value)
    {
      this._targetRoot.textBlock1.Text = value.Year.ToString();
    }

    private void Update0_Count(HeliumYear value)
    {
      int count = value.Count;
      this._targetRoot.textBlock2.Text = count.ToString();
      this._targetRoot.textBlock2.ToolTip = ConverterHelpers.TracksToText(count);
    }

    [GeneratedCode("CompiledBindings.WPF", "7.0.4.0")]
    private class YearsPageUserControl_DataTemplate0_BindingsTrackings_rootElement
    {
      private WeakReference _bindingsWeakRef;
      private INotifyPropertyChanged _propertyChangeSource0;

      public YearsPageUserControl_DataTemplate0_BindingsTrackings_rootElement(YearsPageUserControl_DataTemplate0.YearsPageUserControl_DataTemplate0_Bindings_rootElement bindings)
      {
        this._bindingsWeakRef = new WeakReference(bindings);
      }

      public void Cleanup()
      {
        this.SetPropertyChangedEventHandler0((HeliumYear) null);
      }

      public void SetPropertyChangedEventHandler0(HeliumYear value)
      {
        CompiledBindingsHelper.SetPropertyChangedEventHandler(ref this._propertyChangeSource0, (INotifyPropertyChanged) value, new PropertyChangedEventHandler(this.OnPropertyChanged0));
      }

      private void OnPropertyChanged0(object sender, PropertyChangedEventArgs e)
      {
        YearsPageUserControl_DataTemplate0.YearsPageUserControl_DataTemplate0_Bindings_rootElement uiBindings = CompiledBindingsHelper.TryGetBindings<YearsPageUserControl_DataTemplate0.YearsPageUserControl_DataTemplate0_Bindings_rootElement>(ref this._bindingsWeakRef, (Action) (() => this.Cleanup()));
        if (uiBindings == null)
          return;
        HeliumYear heliumYear = (HeliumYear) sender;
        string propertyName = e.PropertyName;
        switch (propertyName)
        {
          case null:
          case "":
            uiBindings.Update0(heliumYear);
            break;
          case "Year":
            uiBindings.Update0_Year(heliumYear);
            break;
          case "Count":
            uiBindings.Update0_Count(heliumYear);
            break;
          default:
            break;
        }
      }
    }
  }
}
