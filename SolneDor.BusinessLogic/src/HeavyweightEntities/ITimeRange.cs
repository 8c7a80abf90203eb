/*
 * Base for schedule entities. Subclasses decide whether a moment lies in the range for given
 * calendars and when its state next changes. GetAlways and GetAlwaysAsLightweightEntity build the
 * special always schedule identified by ID_ALWAYS.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public abstract class ITimeRange : HeavyweightEntity
    {

        public abstract bool IsInRange(DateTime time, List<Calendar> calendar);

        /// <summary>
        /// Wraps the single calendar in a one-item list and calls the list overload.
        /// </summary>
        public bool IsInRange(DateTime time, Calendar calendar)
        {
            return IsInRange(time, new List<Calendar>() {calendar});
        }

        //as long as the neeeded time12 enum value in the DATE parameter for iCons SCHEDULE variable is 
        //not labeled, we will use the following val -1111 in the DATA parameter.

        public const long ID_ALWAYS = -1111;

        public static ITimeRange GetAlways(Guid installationID)
        {
            // The always range is a default WeeklyTimeRange with only installation, ID, name and
            // icon set. Its IsInRange result is whatever WeeklyTimeRange gives for that default
            // state.
            ITimeRange ret = new WeeklyTimeRange();
            ret.InstallationID = installationID;
            ret.ID = ID_ALWAYS;
            ret.Name = Resource1.TimeRange_Always;
            ret.MediaID = (long)MIKS.iCons.SkinObjIns.iconsScheduleAlways;
            return ret;
        }
        public abstract System.DateTime TimeToChangeState(System.DateTime time, Calendar calendar);

        public static LightweightEntity GetAlwaysAsLightweightEntity(Guid installationID)
        {
            return new LightweightEntity(installationID, ID_ALWAYS, Resource1.TimeRange_Always,
                EntityType.ScheduleSystem,
                (long)MIKS.iCons.SkinObjIns.iconsScheduleAlways, true, 0,
                "");
        }
        #region Supress code analyse
        protected override string GetName() { return "ITimeRange"; }
        protected ITimeRange() { }
        #endregion
    }
}
