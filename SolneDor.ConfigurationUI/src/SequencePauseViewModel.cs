/*
 * Backs a dialog that asks for the duration of a pause in a sequence. Duration defaults to 10.
 * OkCommand sets DialogResult to true and CancelCommand sets it to false, so a caller can read
 * Duration once the result is true.
 */
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class SequencePauseViewModel : DependencyObject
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

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(int), typeof(SequencePauseViewModel));
        /// <summary>
        /// An int with no range check here, so zero or negative values pass through unchanged.
        /// </summary>
        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(SequencePauseViewModel));
        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        public SequencePauseViewModel()
        {
            OkCommand = new RelayCommand(param => this.OnOK());
            CancelCommand = new RelayCommand(param => this.OnCancel());

            // Overrides the registered int default of 0.
            Duration = 10;
        }

        public void OnOK()
        {
            // Does not validate Duration before accepting it.
            DialogResult = true;
        }

        public void OnCancel()
        {
            DialogResult = false;
        }
    }
}
