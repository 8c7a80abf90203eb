/*
 * Backs a naming dialog for a new patrol group or control point: Name and DialogResult are
 * dependency properties, and the OK and Cancel commands only set DialogResult to true or false,
 * leaving Name as entered.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    public class PatrolNewGroupOrControlPointNameViewModel : DependencyObject
    {
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so Name starts null until something sets it.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", 
                typeof(string), 
                typeof(PatrolNewGroupOrControlPointNameViewModel));

        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }
        /// <summary>
        /// Also registered without metadata, so DialogResult stays null until OK or Cancel runs.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", 
                typeof(bool?), 
                typeof(PatrolNewGroupOrControlPointNameViewModel));

        public PatrolNewGroupOrControlPointNameViewModel()
        {
            // Each command ignores its parameter and forwards to the public handler, so calling
            // OnOK or OnCancel directly has the same effect.
            OkCommand =
                new RelayCommand((param) =>
                {
                    OnOK();
                });
            CancelCommand =
                new RelayCommand((param) =>
                {
                    OnCancel();
                });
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
