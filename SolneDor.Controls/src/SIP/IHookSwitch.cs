using System;

namespace SolneDor.Controls.SIP
{
    /// <summary>
    /// A handset hook switch the phone answers and hangs up with: Init, then Open, before its events come.
    /// </summary>
    public interface IHookSwitch : IDisposable
    {
        bool Init();

        bool Open();

        event HookSwitchEventHandler HookSwitchEvent;
    }
}
