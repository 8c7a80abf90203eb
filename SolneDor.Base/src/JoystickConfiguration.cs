using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    /// <summary>
    /// Joystick settings, serialized as a whole object. Fields must stay public for XML
    /// serialization.
    /// </summary>
    [Serializable]
	public class JoystickConfiguration
    {
        public string InstanceID;
        public string ProductID;
        // id from server
        public long ID;
        // name of the joystick
        public string Name;
        // has virtual buttons
        public bool VirtualButtonsAvailable;
        // virtual buttons should receive events
        public bool VirtualButtonsEnabled;
        // has sequence/preset buttons
        public bool VirtualSequenceAvailable;
        // sequence/preset should receive events
        public bool VirtualSequenceEnabled;
        // virtual controler enabled
        public bool Enabled = true;
        // number of axis
        public int NumberOfAxis;
        // number of buttons
        public int NumberOfButtons;
        // number of virtual buttons, usualy the same as the real buttons
        public int NumberOfVirtualButtons;
        // has a jogdial
        public bool JogdialAvailable;
        // has a shuttlewheel
        public bool ShuttleWheelAvailable;
        // the real buttons
        public List<JoystickButtonConfiguration> ButtonConfigurations = new List<JoystickButtonConfiguration>();
        // virtual buttons
        public List<JoystickButtonConfiguration> VirtualButtonConfigurations = new List<JoystickButtonConfiguration>();
        // timeout
        public int VirtualButtonsTimeout = 500;
        // z axis
        public bool ZAxisEnabled = true;
        // y axis reverted
        public bool YAxisReverted;

        /// <summary>
        /// The joystick's name, as the client settings' joystick page lists it (a field can't be bound).
        /// </summary>
        public override string ToString() => Name;
    }
}
