/*
 * Contract for a joystick device that exposes an id and a name, raises button, virtual button,
 * sequence, stick, shuttle and jog events with numeric arguments, supplies a default configuration
 * and is disposable.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface JoystickDriver : IDisposable
    {
        long JosytickId
        {
            get;
        }

        string Name
        {
            get;
        }

        event Action<long, long> VirtualButtonDown;
        event Action<long, long> VirtualButtonUp;

        event Action<long, long> ButtonDown;
        event Action<long, long> ButtonUp;

        event Action<long, List<long>> VirtualSequenceCompleted;
        event Action<long, long, long, long> JoystickMove;
        event Action<long, long> ShuttleMove;
        event Action<long, long> JogMove;

        JoystickConfiguration GetDefaultConfiguration();
    }
}
