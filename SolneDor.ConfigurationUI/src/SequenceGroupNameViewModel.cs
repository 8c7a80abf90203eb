/*
 * Backs a dialog that asks for a sequence group name. Name starts as an empty string. OkCommand
 * sets DialogResult to true and CancelCommand sets it to false, so DialogResult stays null until
 * one of them runs.
 */
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class SequenceGroupNameViewModel : DependencyObject
    {
        /// <summary>
        /// Gets the ok command.
        /// </summary>
        /// <value>
        /// The ok command.
        /// </value>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand { get; private set; }

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(SequenceGroupNameViewModel));
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(SequenceGroupNameViewModel));
        /// <summary>
        /// Null until OK or Cancel is invoked; it is the only output of the dialog besides Name.
        /// </summary>
        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        public SequenceGroupNameViewModel()
        {
            OkCommand = new RelayCommand(param => this.OnOK());
            CancelCommand = new RelayCommand(param => this.OnCancel());

            // Replaces the null default so that the bound text starts out empty.
            Name = string.Empty;
        }

        /// <summary>
        /// Accepts any Name, including an empty one; no check happens before DialogResult is set.
        /// </summary>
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
