/*
 * Server extension states as bit flags; each value is a distinct power of two, so several states
 * can be combined with bitwise OR.
 */
using System;
using SolneDor.BusinessLogic;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    [Flags]
    public enum ServerExtensionState
    {
        CONNECTED = 1,
        STARTING = 2,
        RUNNING = 4,
        STOPPED = 8,
        RECONNECTED = 0x10
    }
}
