/*
 * Pairs an alarm action type with a localized display text that the constructor picks from the
 * text resources. ToString prints the type name, the text and the action type, for example
 * "[AlarmStatusViewModel] <text> (Confirmed)".
 */
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class AlarmStatusViewModel
    {
        public string Text { get; private set; }

        public AlarmActionType ActionType { get; private set; }

        public AlarmStatusViewModel(AlarmActionType type)
        {
            ActionType = type;

            // Each listed action type maps to one resource string; a value not listed in the
            // switch leaves Text null.
            switch (type)
            {
                case AlarmActionType.New:
                    Text = Resource1.Common_New;
                    break;
                case AlarmActionType.Activated:
                    Text = Resource1.Activated;
                    break;
                case AlarmActionType.Confirmed:
                    Text = Resource1.UserComment_Accepted;
                    break;
                case AlarmActionType.Deferred:
                    Text = Resource1.UserComment_Deferred;
                    break;
                case AlarmActionType.Rejected:
                    Text = Resource1.UserComment_Rejected;
                    break;
            }
        }

        public override string ToString()
        {
            return string.Format("[{0}] {1} ({2})", GetType().Name, Text, ActionType);
        }
    }
}
