/*
 * Backs a dialog for choosing a window. The constructor fills WindowNames with five fixed entries,
 * each pairing an index from 0 to 4 with a display name, and starts WindowIndex at 0. OK and
 * Cancel only set DialogResult to true or false. SelectedItem and WindowIndex are separate
 * properties with no code here linking one to the other.
 */
using SolneDor.Base;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
  public class PatrolWindowViewModel : DependencyObject
  {
    public ICommand OkCommand { get; private set; }
    public ICommand CancelCommand { get; private set; }

    /// <summary>
    /// Each tuple pairs an index with its display text; entry 0 carries a German label for the main
    /// window, and entries 1 to 4 show their own number.
    /// </summary>
    public ObservableCollection<Tuple<int, string>> WindowNames { get; set; }

    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(Tuple<int, string>), typeof(PatrolWindowViewModel));
    public Tuple<int, string> SelectedItem
    {
      get { return (Tuple<int, string>)GetValue(SelectedItemProperty); }
      set { SetValue(SelectedItemProperty, value); }
    }

    public static readonly DependencyProperty WindowIndexProperty = DependencyProperty.Register("WindowIndex", typeof(int), typeof(PatrolWindowViewModel));
    public int WindowIndex
    {
      get { return (int)GetValue(WindowIndexProperty); }
      set { SetValue(WindowIndexProperty, value); }
    }

    public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(Nullable<bool>), typeof(PatrolWindowViewModel));
    public Nullable<bool> DialogResult
    {
      get { return (Nullable<bool>)GetValue(DialogResultProperty); }
      set { SetValue(DialogResultProperty, value); }
    }

    public PatrolWindowViewModel()
    {
      OkCommand = new RelayCommand((param) => { OnOK(); });
      CancelCommand = new RelayCommand((param) => { OnCancel(); });

      WindowNames = new ObservableCollection<Tuple<int, string>>();
      WindowNames.Add(new Tuple<int, string>(0, "Hauptfenster"));
      WindowNames.Add(new Tuple<int, string>(1, "1"));
      WindowNames.Add(new Tuple<int, string>(2, "2"));
      WindowNames.Add(new Tuple<int, string>(3, "3"));
      WindowNames.Add(new Tuple<int, string>(4, "4"));
      // Set explicitly, although 0 is also the default for an int dependency property.
      WindowIndex = 0;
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
