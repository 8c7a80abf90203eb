using System.Timers;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Has no members of its own; it exists so the alarm manager extension is a separate analytics
    /// device type.
    /// </summary>
    public class AlarmManagerExtension : AnalyticsDevice
    {
        public AlarmManagerExtension()
        {
        }
    }
    public class RuntimeAlarmManagerExtension : RuntimeVersatileApplication
    {
        /// <summary>
        /// Used as the display name, for example "Runtime SolneDor
        /// AlarmManagerExtension&lt;Main/12&gt;".
        /// </summary>
        protected override string GetName() { return "Runtime SolneDor AlarmManagerExtension<" + Name + "/" + ID + ">"; }
    }
}
