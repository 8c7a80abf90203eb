/*
 * Holiday calendar that stores each holiday as an int count of days since the Unix epoch in an
 * ArrayList. Holidates converts these counts to and from DateTime. The list is sorted before
 * serialization. IsHolidate and IsHoliday check a date or a day count against the stored counts.
 */
using SolneDor.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class Calendar : HeavyweightEntity
    {
        protected override string GetName()
        {
            return "Calendar<" + Name + "/" + ID + ">";
        }

        private static DateTime Reference = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// Each int is written as its own repeated element.
        /// </summary>
        [XmlElement(typeof(int))]
        public ArrayList Holidays;

        public Calendar()
            : this(-1, "unnamed")
        {
        }

        public Calendar(long id, string name)
            : this(id, name, (long)1051)
        {
        }

        public Calendar(long id, string name, long mediaID)
            : base(id, name, EntityType.CALENDAR, mediaID)
        {
            Holidays = new ArrayList();
        }

        protected override void BeforeSerialize()
        {
            base.BeforeSerialize();
            // ArrayList.Sort uses the default comparer, so every entry must be an int or the sort
            // throws.
            Holidays.Sort();
        }

        [XmlIgnore]
        public IList<DateTime> Holidates
        {
            get
            {
                IList<DateTime> result = new List<DateTime>();
                foreach (int i in Holidays)
                {
                    // Day counts become dates at midnight. For example, 1 gives the day after
                    // Reference.
                    result.Add(Reference + new TimeSpan(i, 0, 0, 0, 0));
                }
                return result;
            }
            set
            {
                Holidays.Clear();
                foreach (DateTime holidate in value)
                {
                    // The setter clears the list first. The cast truncates, so a DateTime 36 hours
                    // after Reference is 1.5 days and is stored as 1. Duplicate dates are kept as
                    // duplicates.
                    Holidays.Add((int)holidate.Subtract(Reference).TotalDays);
                }
            }
        }

        public bool IsHolidate(DateTime date)
        {
            // Time of day is dropped in the same way, so any time on a stored day matches.
            return IsHoliday((int)date.Subtract(Reference).TotalDays);
        }

        public bool IsHoliday(int i)
        {
            // Returns false when Holidays is null. Contains compares the boxed int against each
            // entry.
            return Holidays != null && Holidays.Contains(i);
        }
    }
}
