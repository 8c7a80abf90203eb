using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// The rights under which the configuration trees of alarms and of access-control hardware create, delete and move
    /// their entities.
    /// </summary>
    internal static class RightUtils
    {
        public const RightType RIGHT_ALARM_INIT = RightType.ALARMSCONFIGURCREATE;
        public const RightType RIGHT_ALARM_INIT_ACCESS = RightType.ALARMSCONFIGURDRAGDROP;
        public const RightType RIGHT_HARDWARE_INIT = RightType.ACCESSCONTROLCONFIGURCREATE;
        public const RightType RIGHT_HARDWARE = RightType.ACCESSCONTROLCONFIGURDRAGDROP;
    }
}
