/*
 * Base for the entry view models held by a list. It carries Text, IsSelected and IsSelectedEnabled
 * as dependency properties and also implements INotifyPropertyChanged for plain properties.
 * Changes to Text and IsSelectedEnabled reach the virtual OnChange through a static metadata
 * callback. Changes to IsSelected first go through OnSelectionChange, which by default forwards to
 * OnChange, so a subclass can handle selection on its own by overriding it.
 */
using System;
using System.Windows;
using SolneDor.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SolneDor.Media;

namespace SolneDor.Controls
{
  public abstract class AbstractViewModel : DependencyObject, INotifyPropertyChanged
  {
    #region Properties

    public static readonly DependencyProperty TextProperty =
      DependencyProperty.Register("Text", typeof(string), typeof(AbstractViewModel),
      new UIPropertyMetadata(OnChange));

    public string Text
    {
      get { return (string)GetValue(TextProperty); }
      // Only this class and its subclasses can write Text; bindings can still read it and get
      // change notification from the dependency property system.
      protected set { SetValue(TextProperty, value); }
    }

    public static readonly DependencyProperty IsSelectedProperty =
      DependencyProperty.Register("IsSelected", typeof(bool), typeof(AbstractViewModel),
      new UIPropertyMetadata(OnSelectionChange));

    public bool IsSelected
    {
      get { return (bool)GetValue(IsSelectedProperty); }
      set { SetValue(IsSelectedProperty, value); }
    }

    public static readonly DependencyProperty IsSelectedEnabledProperty =
      DependencyProperty.Register("IsSelectedEnabled", typeof(bool), typeof(AbstractViewModel),
      new UIPropertyMetadata(OnChange));

    public bool IsSelectedEnabled
    {
      get { return (bool)GetValue(IsSelectedEnabledProperty); }
      set { SetValue(IsSelectedEnabledProperty, value); }
    }
    #endregion Properties

    protected static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      AbstractViewModel info = (AbstractViewModel)source;
      info.OnChange();
    }

    protected virtual void OnChange()
    {
    }

    protected static void OnSelectionChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      ((AbstractViewModel)source).OnSelectionChange();
    }

    /// <summary>
    /// A change of IsSelected; unless a list entry tells it apart, a change like the others.
    /// </summary>
    protected virtual void OnSelectionChange()
    {
      OnChange();
    }
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Does the same as RaisePropertyChanged, but the caller must pass the name explicitly instead
    /// of getting it from CallerMemberName.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
      RaisePropertyChanged(propertyName);
    }

    /// <summary>
    /// Stores a plain (not dependency) property's new value and raises PropertyChanged; false
    /// when the value is unchanged.
    /// </summary>
    protected bool Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
    {
      // The default comparer uses IEquatable or Equals, so two distinct objects that compare equal
      // count as unchanged and raise nothing.
      if (EqualityComparer<TValue>.Default.Equals(field, value))
        return false;
      field = value;
      RaisePropertyChanged(propertyName);
      return true;
    }

    public override string ToString()
    {
      // For example, a subclass named FooViewModel whose Text is abc yields FooViewModel,
      // Text="abc".
      return String.Format("{0}, Text=\"{1}\"", this.GetType().Name, this.Text);
    }
  }
}
