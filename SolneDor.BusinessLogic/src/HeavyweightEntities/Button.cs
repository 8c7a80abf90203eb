/*
 * Client button entity that triggers an alarm or opens a URL, with URL credentials, one or two
 * service actions, start and end alarms, a patrol, an external program and a hotkey. The
 * constructor sets the type and MediaID 88.
 */
using SolneDor.Base;
using System.Windows.Input;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class Button : HeavyweightEntity
    {
        protected override string GetName()
        {
            return "Button<" + Name + "/" + ID + ">";
        }

        // 0: Alarm, 1: URL  
        public ButtonType ButtonType;   //Alarm or URL
        public string URL, URLUser, URLPassword;
        public ServiceAction Action, SecondAction;
        public bool UseSecondAction, AssignCam;
        public long AlarmID = -1, StartAlarmID = -1, EndAlarmID = -1;
        public long PatrolID = -1, AssignedCam = -1;
        public string ProgramName, ProgramArgs;
        public int SortKey;
        public Key HotKey;
        public bool HotKeyModifierControl, HotKeyModifierAlt;

        public Button()
        {
            Type = EntityType.BUTTON;
            MediaID = 88;
        }

        public override bool IsAffectedBy(long entityID)
        {
            if (base.IsAffectedBy(entityID))
                return true;
            // Beyond the base check, only the primary Action's service, StartAlarmID, EndAlarmID
            // and PatrolID are matched. Action may be null.
            if (Action != null && Action.ServiceID == entityID)
                return true;
            if (StartAlarmID == entityID)
                return true;
            if (EndAlarmID == entityID)
                return true;
            if (PatrolID == entityID)
                return true;
            return false;
        }
    }
}
