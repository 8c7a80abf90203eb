/*
 * Contract for a hook switch device: set up, open, close, read its state and receive toggle
 * events.
 */
namespace SolneDor.Controls
{
    public interface HookSwitch
    {
        bool Init();

        bool Open();

        void Close();

        bool HookSwitchConnected { get; }
        
        bool HookSwitchOn { get; }

        event HookSwitchEventHandler HookSwitchEvent;
    }

    public delegate void HookSwitchEventHandler(bool HookSwitchOn);
}
