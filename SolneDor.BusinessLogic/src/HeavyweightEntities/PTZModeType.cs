/*
 * Serializable set of modes in which pan, tilt and zoom are driven.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public enum PTZModeType
    {
        Continuous,
        Absolute,
        Relative,
        Joystick
    }
}
