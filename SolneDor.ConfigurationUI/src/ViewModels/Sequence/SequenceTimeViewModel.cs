/*
 * Edits a copy of a SequenceTimeWrapper's schedule values in a dialog. The constructor copies the
 * given wrapper's values into this instance, and edits are made here. OK writes them back and sets
 * DialogResult to true, while Cancel copies the wrapper's values in again and sets DialogResult to
 * false. The base is built through its parameterless constructor, so this instance has no change
 * callback: edits notify nothing until OK writes into the wrapper, whose own callbacks then run.
 */
using System;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI.ViewModels.Sequence
{
    public class SequenceTimeViewModel : SequenceTimeWrapper
    {
        /// <summary>
        /// The edited wrapper. Only ToSequenceTimeWrapper writes to it, so changes stay on this
        /// instance until OK.
        /// </summary>
        private SequenceTimeWrapper _wrapper;

        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(SequenceTimeViewModel));

        #region Msg

        public RelayCommand OK
        {
            get { return new RelayCommand(obj => DoOk()); }
        }

        private void DoOk()
        {
            ToSequenceTimeWrapper();
            DialogResult = true;
        }

        public RelayCommand Cancel
        {
            get { return new RelayCommand(obj => DoCancel()); }
        }

        private void DoCancel()
        {
            FromSequenceTimeWrapper();
            DialogResult = false;
        }

        #endregion // Msg

        public SequenceTimeViewModel(SequenceTimeWrapper wrapper)
        {
            _wrapper = wrapper;
            FromSequenceTimeWrapper();
        }

        private void FromSequenceTimeWrapper()
        {
            Monday = _wrapper.Monday;
            Tuesday = _wrapper.Tuesday;
            Wednesday = _wrapper.Wednesday;
            Thursday = _wrapper.Thursday;
            Friday = _wrapper.Friday;
            Saturday = _wrapper.Saturday;
            Sunday = _wrapper.Sunday;
            Holiday = _wrapper.Holiday;
            // The seconds of Start are removed from both Start and End, keeping their distance.
            // For example, Start 08:30:45 and End 09:00:50 become 08:30:00 and 09:00:05.
            var shiftTransitionToEdit = new TimeSpan(0, 0, _wrapper.Start.Second);
            // IsTimeRange is set before Start, End, Repeat and Interval because its change
            // callback resets End, Repeat and Interval, and the explicit values must win. Repeat's
            // callback resets Interval, so Interval comes last.
            IsTimeRange = _wrapper.IsTimeRange;
            Start = _wrapper.Start - shiftTransitionToEdit;
            End = _wrapper.End - shiftTransitionToEdit;
            Repeat = _wrapper.Repeat;
            Interval = _wrapper.Interval;
            Flag = false;
        }

        private void ToSequenceTimeWrapper()
        {
            _wrapper.Monday = Monday;
            _wrapper.Tuesday = Tuesday;
            _wrapper.Wednesday = Wednesday;
            _wrapper.Thursday = Thursday;
            _wrapper.Friday = Friday;
            _wrapper.Saturday = Saturday;
            _wrapper.Sunday = Sunday;
            _wrapper.Holiday = Holiday;
            // Same order and seconds removal as when loading, so the values assigned afterwards
            // override what the wrapper's own callbacks set.
            _wrapper.IsTimeRange = IsTimeRange;
            var shiftEditToTransition = new TimeSpan(0, 0, Start.Second);
            _wrapper.Start = Start - shiftEditToTransition;
            _wrapper.End = End - shiftEditToTransition;
            _wrapper.Repeat = Repeat;
            _wrapper.Interval = Interval;
            _wrapper.Flag = false;
        }
    }
}
