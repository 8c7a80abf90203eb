namespace SolneDor.Base
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Defines <see cref="VaWeekDays"/>.
    /// </summary>
    public class VaWeekDays : INotifyPropertyChanged
    {
        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="VaWeekDays" /> class.
        /// </summary>
        public VaWeekDays()
        {
            // Alldays already starts all true, so this leaves every entry enabled. It raises
            // PropertyChanged, but no handler can be attached yet.
            this.Monday = true;
        }
        #endregion

        #region Fields

        /// <summary>
        ///   Contains the dates
        /// </summary>
        public bool[] Alldays = new[] { true, true, true, true, true, true, true, true };

        /// <summary>The calendars whose holidays count as the Holiday day.</summary>
        public List<long> CalendarIds = new List<long>();
        #endregion

        #region Public Events

        /// <summary>The event is called if a property is changed.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public Properties

        /// <summary>Gets or sets a value indicating whether friday should be executed.</summary>
        /// <value>The first value is for Monday, ..., The last value is for holiday.</value>
        public bool Friday
        {
            // Alldays layout: 0 Monday through 6 Sunday, 7 Holiday. Every day property indexes
            // into it, so the array must keep at least eight entries or these accessors throw
            // IndexOutOfRangeException.
            get
            {
                return this.Alldays[4];
            }

            set
            {
                this.Alldays[4] = value;
                this.OnPropertyChanged("Friday");
            }
        }

        /// <summary>Gets or sets a value indicating whether holiday should be executed.</summary>
        /// <value>The first value is for Monday, ..., The last value is for holiday.</value>
        public bool Holiday
        {
            get
            {
                return this.Alldays[7];
            }

            set
            {
                this.Alldays[7] = value;
                this.OnPropertyChanged("Holiday");
            }
        }

        /// <summary>Gets or sets a value indicating whether monday should be executed.</summary>
        /// <value>The first value is for Monday, ..., The last value is for holiday.</value>
        public bool Monday
        {
            get
            {
                return this.Alldays[0];
            }

            set
            {
                this.Alldays[0] = value;
                // CallerMemberName supplies "Monday", matching the explicit names the other
                // setters pass.
                this.OnPropertyChanged();
            }
        }

        /// <summary>Gets or sets a value indicating whether saturday should be executed.</summary>
        /// <value>The first value is for Monday, ..., The last value is for holiday.</value>
        public bool Saturday
        {
            get
            {
                return this.Alldays[5];
            }

            set
            {
                this.Alldays[5] = value;
                this.OnPropertyChanged("Saturday");
            }
        }

        /// <summary>Gets or sets a value indicating whether sunday should be executed.</summary>
        /// <value>The first value is for Monday, ..., The last value is for holiday.</value>
        public bool Sunday
        {
            get
            {
                return this.Alldays[6];
            }

            set
            {
                this.Alldays[6] = value;
                this.OnPropertyChanged("Sunday");
            }
        }

        /// <summary>Gets or sets a value indicating whether thursday should be executed.</summary>
        /// <value>The first value is for Monday, ..., The last value is for holiday.</value>
        public bool Thursday
        {
            get
            {
                return this.Alldays[3];
            }

            set
            {
                this.Alldays[3] = value;
                this.OnPropertyChanged("Thursday");
            }
        }

        /// <summary>Gets or sets a value indicating whether tuesday should be executed.</summary>
        /// <value>The first value is for Monday, ..., The last value is for holiday.</value>
        public bool Tuesday
        {
            get
            {
                return this.Alldays[1];
            }

            set
            {
                this.Alldays[1] = value;
                this.OnPropertyChanged("Tuesday");
            }
        }

        /// <summary>Gets or sets a value indicating whether wednesday should be executed.</summary>
        /// <value>The first value is for Monday, ..., The last value is for holiday.</value>
        public bool Wednesday
        {
            get
            {
                return this.Alldays[2];
            }

            set
            {
                this.Alldays[2] = value;
                this.OnPropertyChanged("Wednesday");
            }
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Copy all values from another VaWeekDays object to this object.
        /// </summary>
        /// <param name="weekDays">A VaWeekDays object to copy from.</param>
        /// <returns>Returns true if the copy process was successful, otherwise false.</returns>
        public bool CopyValuesFrom(VaWeekDays weekDays)
        {
            // A null argument or a length mismatch returns false and leaves this object untouched.
            // The loop writes Alldays directly, so no PropertyChanged is raised and bindings to
            // the day properties are not refreshed.
            if (weekDays == null || this.Alldays == null || this.Alldays.Length != weekDays.Alldays.Length)
            {
                return false;
            }

            for (int idx = 0; idx < this.Alldays.Length; idx++)
            {
                this.Alldays[idx] = weekDays.Alldays[idx];
            }

            return true;
        }

        /// <summary>
        /// Checks if all values are equal between two VaWeekDays objects.
        /// </summary>
        /// <param name="weekDays">A VaWeekDays oject the value comparison should be done with.</param>
        /// <returns>Returns true if all values are the equal, otherwise false.</returns>
        public bool IsEqual(VaWeekDays weekDays)
        {
            // A null argument or differing lengths count as not equal. Otherwise every entry,
            // holiday included, must match.
            if (weekDays == null || this.Alldays == null || this.Alldays.Length != weekDays.Alldays.Length)
            {
                return false;
            }

            for (int idx = 0; idx < this.Alldays.Length; idx++)
            {
                if (this.Alldays[idx] != weekDays.Alldays[idx])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Set a value to all WeekDays value.
        /// </summary>
        /// <param name="value">The value to be set into the VaWeekDays object.</param>
        public void SetAllValues(bool value)
        {
            // Writes the array directly, so no PropertyChanged is raised for any day.
            for (int idx = 0; idx < this.Alldays.Length; idx++)
            {
                this.Alldays[idx] = value;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// This is called if the a property changed.
        /// </summary>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raises nothing when there are no subscribers. Handlers run synchronously on the
            // calling thread.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
