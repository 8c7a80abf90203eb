/*
 * Holds the state of a prompt for a sequence group name. Name starts empty, and the OK and Cancel
 * commands ignore their parameter and call OnOk or OnCancel, which set DialogResult to true or
 * false.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI.ViewModels.Sequence {
    public class SequenceGroupNameViewModel : DependencyObject {
        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public string Name {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(SequenceGroupNameViewModel));

        /// <summary>
        /// Null until OnOk or OnCancel runs, so the unset state can be told apart from a cancel.
        /// </summary>
        public bool? DialogResult {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(SequenceGroupNameViewModel));


        public SequenceGroupNameViewModel() {
            OkCommand = new RelayCommand((param) => OnOk());
            CancelCommand = new RelayCommand((param) => OnCancel());
            Name = string.Empty;
        }

        public void OnOk() {
            DialogResult = true;
        }

        public void OnCancel() {
            DialogResult = false;
        }
    }
}
