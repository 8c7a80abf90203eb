/*
 * Contracts for joystick input. A driver for each device raises events for buttons, virtual
 * buttons, virtual sequences, stick, shuttle and jog, and it supplies a default configuration. A
 * manager raises the same movements and button actions across all its joystick ids, with a name
 * and configuration for each id.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Joystick
{
    public interface IJoystickDriver : IDisposable
    {
        long JoystickId { get; }
        string Name { get; }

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

    public interface IJoystickManager
    {
        event Action<long, long, long, long> JoystickMove;
        event Action<long, long> ShuttleMove;
        event Action<long, long> JogMove;


        event Action<long, JoystickButtonAction> ButtonAction;
        Func<JoystickButtonSequence, bool> VirtualSequenceTriggered { get; set; }

        IEnumerable<long> JoystickIds { get; }

        /// <summary>
        /// Bounds of the axis value range that the manager uses.
        /// </summary>
        int AxisMinValue { get; }
        int AxisMaxValue { get; }

        string GetJoystickName(long joystickId);

        JoystickConfiguration GetJoystickConfiguration(long joystickId);
        void SetJoystickConfiguration(long joyStichId, JoystickConfiguration conf);

        /// <summary>
        /// Pair each call with EndConfigurationMode; the two delegates take button presses and
        /// virtual button presses as pairs of longs.
        /// </summary>
        void StartConfigurationMode(Action<long, long> buttonPressedDelegate, Action<long, long> virtualButtonPressedDelegate);
        void EndConfigurationMode();

        /// <summary>
        /// This is a plain method, not IDisposable, so a using statement cannot take an
        /// IJoystickManager.
        /// </summary>
        void Dispose();
    }
}
