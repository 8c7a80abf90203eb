/*
 * Wraps an alarm action type together with the localized label shown for it. The constructor picks
 * the label from the text resources according to the type, and ToString prints the class name, the
 * label and the type.
 */
using SolneDor.Controls.ViewModels.Alarms;

namespace SolneDor.Controls.ViewModels.SurveillanceMode
{
    public class AlarmStatusViewModel
    {

        public string Text { get; private set; }
        public AlarmActionType ActionType { get; private set; }

        public AlarmStatusViewModel(AlarmActionType type)
        {
            ActionType = type;
            // Any AlarmActionType value not listed here leaves Text null, while ActionType still
            // records the value.
            switch (type)
            {
                case AlarmActionType.NEW:
                    Text = TextResources.Resource1.Common_New;
                    break;
                case AlarmActionType.ACTIVATED:
                    Text = TextResources.Resource1.Activated;
                    break;
                case AlarmActionType.CONFIRMED:
                    Text = TextResources.Resource1.UserComment_Accepted;
                    break;
                case AlarmActionType.DEFERRED:
                    Text = TextResources.Resource1.UserComment_Deferred;
                    break;
                case AlarmActionType.REJECTED:
                    Text = TextResources.Resource1.UserComment_Rejected;
                    break;
            }
        }

        public override string ToString()
        {
            return $"[{GetType().Name}] {Text} ({ActionType})";
        }

    }
}
