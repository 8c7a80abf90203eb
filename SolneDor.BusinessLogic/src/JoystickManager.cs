using System;
using System.Collections.Generic;

using SolneDor.BusinessLogic.Joystick;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Interface for Joystick support.
    /// </summary>
    public interface JoystickManager
    {
        /// <summary>
        /// Event which is getting thrown if the user interacts with
        /// a button of the joystick.
        /// <param name="long">Long parameter is the joystick id which triggered this event.</param>
        /// <param name="JoystickButtonAction">JoystickButtonAction parameter</param> describes what happend to the button of the joystick.
        /// </summary>
        event Action<long/*Joystick Id*/, JoystickButtonAction/*Button status*/> ButtonAction;
        
        /// <summary>
        /// Event which is thrown if the joystick gets moved.
        /// <param name="long">Long parameter is the joystick id which triggered this event.</param>
        /// <param name="long">Long parameter is the value on the x axis between -100 and 100.</param>
        /// <param name="long">Long parameter is the value on the y axis between -100 and 100.</param>
        /// <param name="long">Long parameter is the value on the z axis between -100 and 100.</param>
        /// </summary>
        event Action<long/*Joystick Id*/, long/*X Axis -100 to 100*/, long/*Y Axis -100 to 100*/, long/*Z Axis -100 to 100*/> JoystickMove;

        /// <summary>
        /// Event which is thrown if the shuttle is moved on a joystick which has a shuttle.
        /// <param name="long">Long parameter is the joystick id which triggered this event.</param>
        /// <param name="long">Long parameter is the value on the shuttle axis between -100 and 100.</param>
        /// </summary>
        event Action<long/*Joystick Id*/, long/*Shuttle Axis -100 to 100*/> ShuttleMove;

        /// <summary>
        /// Event which is thrown if the jog is moved on a joystick which has a shuttle.
        /// <param name="long">Long parameter is the joystick id which triggered this event.</param>
        /// <param name="long">Long parameter is the count of moves the action is moved left (negative) or right (positive) during last 50ms.</param>
        /// </summary>
        event Action<long/*Joystick Id*/, long/*Count of jog moves right (+) or left (-) during last 50ms*/> JogMove;

        /// <summary>
        /// This event is getting triggered if a joystick sequence happened, 
        /// and the JoystickButtonSequence has a virtual action assigned, 
        /// </summary>
        event Action<SolneDor.BusinessLogic.Joystick.JoystickButtonSequence/*VirtualActionNumber*/> VirtualSequenceTriggered;

        /// <summary>
        /// Gets an IEnumerable of connected joystick id's.
        /// </summary>
        IEnumerable<long> JoystickIds { get; }

        /// <summary>
        /// Gets a string of the name of a joystick.
        /// </summary>
        /// <param name="joystickId"></param>
        /// <returns></returns>
        string GetJoystickName(long/*Joystick Id*/ joystickId);

        /// <summary>
        /// Gets joystick configuration of a specified joystick.
        /// </summary>
        /// <param name="joystickId">The ID of the joystick of which the configuration is wanted</param>
        /// <returns>The joystick configuration of the specified joystick</returns>
        SolneDor.Base.JoystickConfiguration GetJoystickConfiguration(long/*Joystick Id*/ joystickId);

        /// <summary>
        /// Sets the joystick configuration of the specified joystick.
        /// </summary>
        /// <param name="joyStichId">The Id of a joystick</param>
        /// <param name="conf">The configuration which is to be set</param>
        void SetJoystickConfiguration(long/*Joystick Id*/joyStichId, SolneDor.Base.JoystickConfiguration conf);

        /// <summary>
        /// Starts the configuration mode of the joystick class.
        /// </summary>
        /// <param name="buttonPressedDelegate">Is called if a button is pressed (longs are joystick ID and new actual mask)</param>
        /// <param name="virtualButtonPressedDelegate">Is called if a virtual button is pressed (longs are joystick ID and new actual virtual mask)</param>
        void StartConfigurationMode(Action<long,long> buttonPressedDelegate, Action<long,long> virtualButtonPressedDelegate);

        /// <summary>
        /// Ends the configuration mode of the joystick class.
        /// </summary>
        void EndConfigurationMode();
        
        /// <summary>
        /// Releases the joystick devices and their event sources. Callers should call
        /// EndConfigurationMode first if configuration mode is active, and should not use the
        /// manager after this call. The interface does not inherit IDisposable, so a using block
        /// cannot be written for it and Dispose must be called explicitly. The axis events give
        /// values from -100 to 100, and AxisMinValue and AxisMaxValue report the actual range. Code
        /// that scales axis values should read those properties rather than assume the documented
        /// range. JogMove reports a signed count of steps in the last 50 ms: for example, 3 means
        /// three steps to the right in that interval and -2 means two steps to the left. Because
        /// the count is a delta and not a position, handlers must add the counts up themselves if
        /// they need a running position.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Gets the maximum minimum value for the axis
        /// </summary>
        /// <value>
        /// The axis minimum value.
        /// </value>
        int AxisMinValue { get; }

        /// <summary>
        /// Gets the maximum maximum value for the axis
        /// </summary>
        /// <value>
        /// The axis maximum value
        /// </value>
        int AxisMaxValue { get; }
    }
}
