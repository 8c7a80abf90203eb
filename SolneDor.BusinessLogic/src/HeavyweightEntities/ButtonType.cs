using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEvents;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// The values are implicit and start at 0, so adding a member anywhere but the end renumbers
    /// the ones after it.
    /// </summary>
    public enum ButtonType
    {
        URL,
        Action,
        StartAlarm,
        EndAlarm,
        ExecuteProgram,
        StartPatrol,
        // A button whose action runs on press and whose second action runs on release.
        PUSH_BUTTON,
        // The names of the button and alarm pages.
        Url = URL,
        Program = ExecuteProgram,
        Alarm = StartAlarm,
        LOCAL = EndAlarm
    }

}
