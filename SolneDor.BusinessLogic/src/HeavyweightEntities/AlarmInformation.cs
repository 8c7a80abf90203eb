/*
 * Turns an integer alarm priority into a localized band name with a bracketed number, and tests
 * which band a priority is in. The value 191 marks a manual recording and is handled apart from
 * the bands; the band limits are 30 and 99, with lower numbers meaning higher priority.
 */
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AlarmInformation
    {
        public string GetLocalizedPriorityString(int prio)
        {
            string name;

            // 191 must be tested first, because otherwise it would fall into the low band above
            // 99.
            if (prio == 191)
            {
                name = Resource1.Alarm_Manual;
            }
            else if (prio <= 30)
            {
                name = Resource1.Alarm_PriorityHigh;
            }
            else if (prio <= 99)
            {
                name = Resource1.Alarm_PriorityMiddle;
            }
            else
            {
                name = Resource1.Alarm_PriorityLow;
            }

            var number = GetLocalizedPriorityNumberAsString(prio);
            return $"{name} {number}";
        }

        public string GetLocalizedPriorityNumberAsString(int prio)
        {
            if (prio == 191)
            {
                return "(M)";
            }

            // Adding 10 before the integer division rounds to the nearest multiple of 20. For
            // example, priority 30 gives 40 / 20 = 2, priority 29 gives 39 / 20 = 1, and priority
            // 9 gives 0.
            var prioNumber = (prio + 10) / 20;
            return "(" + prioNumber + ")";
        }

        /// <summary>
        /// Unlike the string form, this does not treat 191 specially, so 191 yields 201 / 20 = 10.
        /// </summary>
        public int GetLocalizedPriorityNumberAsInt(int prio)
        {
            var prioNumber = (prio + 10) / 20;
            return prioNumber;
        }

        public bool IsLowPriority(int priority)
        {
            return priority > 99;
        }

        public bool IsMiddlePriority(int priority)
        {
            return priority > 30 && priority <= 99;
        }

        public bool IsHighPriority(int priority)
        {
            return priority <= 30;
        }

        public bool IsManualRecording(int priority)
        {
            return priority == 191;
        }
    }
}
