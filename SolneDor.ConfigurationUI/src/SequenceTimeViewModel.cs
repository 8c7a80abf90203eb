/*
 * Edits a copy of a SequenceTimeWrapper by holding its own inherited set of fields. The
 * constructor loads these fields from the wrapped object. OK writes them back, and Cancel reloads
 * them so that edits are discarded. Both directions clear Flag and strip seconds from the times.
 */
using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class SequenceTimeViewModel : SequenceTimeWrapper
    {
        /// <summary>
        /// The caller's object; it is written only in DoOK, so it stays untouched until OK.
        /// </summary>
        private SequenceTimeWrapper Wrapper;
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(SequenceTimeViewModel));
        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        /// <summary>
        /// Each read creates a new command object that calls DoOK.
        /// </summary>
        public RelayCommand OK
        {
            get
            {
                return new RelayCommand(obj => DoOK());
            }
        }

        private void DoOK()
        {
            ToSequenceTimeWrapper();
            DialogResult = true;
        }

        public RelayCommand Cancel
        {
            get
            {
                return new RelayCommand(obj => DoCancel());
            }
        }

        private void DoCancel()
        {
            // Reloads from Wrapper, discarding edits made to this instance's own fields.
            FromSequenceTimeWrapper();
            DialogResult = false;
        }

        public SequenceTimeViewModel(SequenceTimeWrapper wrapper)
        {
            this.Wrapper = wrapper;
            FromSequenceTimeWrapper();
        }

        private void FromSequenceTimeWrapper()
        {
            Monday = Wrapper.Monday;
            Tuesday = Wrapper.Tuesday;
            Wednesday = Wrapper.Wednesday;
            Thursday = Wrapper.Thursday;
            Friday = Wrapper.Friday;
            Saturday = Wrapper.Saturday;
            Sunday = Wrapper.Sunday;
            Holiday = Wrapper.Holiday;

            // Both Start and End are shifted by the seconds of Start alone: 08:15:42 and 17:30:10
            // become 08:15:00 and 17:29:28.
            var timeReset = new System.TimeSpan(0, 0, Wrapper.Start.Second);

            IsTimeRange = Wrapper.IsTimeRange; 
            Start = Wrapper.Start - timeReset;
            End = Wrapper.End - timeReset;            
            Repeat = Wrapper.Repeat;
            Interval = Wrapper.Interval;
            // Flag is always cleared in the local copy, whatever value the wrapper holds.
            Flag = false;
        }

        private void ToSequenceTimeWrapper()
        {
            Wrapper.Monday = Monday;
            Wrapper.Tuesday = Tuesday;
            Wrapper.Wednesday = Wednesday;
            Wrapper.Thursday = Thursday;
            Wrapper.Friday = Friday;
            Wrapper.Saturday = Saturday;
            Wrapper.Sunday = Sunday;
            Wrapper.Holiday = Holiday;

            Wrapper.IsTimeRange = IsTimeRange;

            // The same rule applies on the way back, so Start is stored with zero seconds and End
            // moves by the same amount.
            var timeReset = new System.TimeSpan(0, 0, Start.Second);

            Wrapper.Start = Start - timeReset;
            Wrapper.End = End - timeReset;
            Wrapper.Repeat = Repeat;
            Wrapper.Interval = Interval;
            Wrapper.Flag = false;
        }
    }
}
