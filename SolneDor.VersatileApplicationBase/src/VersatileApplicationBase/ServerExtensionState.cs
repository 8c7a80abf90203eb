/*
 * Bit-flag states that can be combined, for example CONNECTED | RUNNING gives 5.
 */
using System;

namespace SolneDor.VersatileApplicationBase
{
    [Flags]
    public enum ServerExtensionState
    {
        CONNECTED = 0x00000001,
        STARTING = 0x00000002,
        RUNNING = 0x00000004,
        STOPPED = 0x00000008,
        RECONNECTED = 0x00000010
    }
}
