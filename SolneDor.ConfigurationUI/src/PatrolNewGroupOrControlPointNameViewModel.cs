/*
 * Backs a name-entry dialog: Name holds the entered text, and the OK and Cancel commands only set
 * DialogResult to true or false. Closing the dialog and reading Name are left to whatever binds to
 * or observes these dependency properties.
 */
using System.Windows;
using SolneDor.Base;
using System.Windows.Input;
using System;

namespace SolneDor.ConfigurationUI
{
  public class PatrolNewGroupOrControlPointNameViewModel : DependencyObject
  {
    public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(PatrolNewGroupOrControlPointNameViewModel));
    public string Name
    {
      get { return (string)GetValue(NameProperty); }
      set { SetValue(NameProperty, value); }
    }

    public ICommand OkCommand { get; private set; }
    public ICommand CancelCommand { get; private set; }

    /// <summary>
    /// Starts as null, the default for a nullable registration, until OnOK or OnCancel sets it, so
    /// null means no choice has been made yet.
    /// </summary>
    public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(Nullable<bool>), typeof(PatrolNewGroupOrControlPointNameViewModel));
    public Nullable<bool> DialogResult
    {
      get { return (Nullable<bool>)GetValue(DialogResultProperty); }
      set { SetValue(DialogResultProperty, value); }
    }

    public PatrolNewGroupOrControlPointNameViewModel()
    {
      OkCommand = new RelayCommand((param) => { OnOK(); });
      CancelCommand = new RelayCommand((param) => { OnCancel(); });
    }

    public void OnOK()
    {
      DialogResult = true;
    }

    public void OnCancel()
    {
      DialogResult = false;
    }
  }
}
