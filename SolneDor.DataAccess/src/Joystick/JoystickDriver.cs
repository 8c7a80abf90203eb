/*
 * Declares a disposable joystick source that raises button, virtual button, sequence, stick,
 * shuttle and jog input as events with long arguments, and offers a default configuration.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess.Joystick
{
    public interface JoystickDriver
        : IDisposable
    {
        long JosytickId { get; }

        string Name { get; }

        event Action<long, long> VirtualButtonDown;

        event Action<long, long> VirtualButtonUp;

        event Action<long, long> ButtonDown;

        event Action<long, long> ButtonUp;

        /// <summary>
        /// Unlike the other events, this one carries a list as its second argument.
        /// </summary>
        event Action<long, List<long>> VirtualSequenceCompleted;

        event Action<long, long, long, long> JoystickMove;

        event Action<long, long> ShuttleMove;

        event Action<long, long> JogMove;

        JoystickConfiguration GetDefaultConfiguration();
    }
}
