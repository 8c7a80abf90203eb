/*
 * Calls MouseWheelUp for a positive wheel delta and MouseWheelDown otherwise, zero included; a
 * null receiver is ignored.
 */
using System.Windows.Input;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    public class MouseWheelHandler
    {
        public void Handle(IMouseWheelEventReceiver receiver, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                receiver?.MouseWheelUp();
            }
            else
            {
                receiver?.MouseWheelDown();
            }
        }
    }
}
