/*
 * Pairs a button number with its action, starting as a PreSetAction so a new configuration always
 * has an action.
 */
using System;
using System.Xml.Serialization;

namespace SolneDor.Base
{
    [Serializable]
    public class JoystickButtonConfiguration
    {

        // the button number
        public int ButtonNumber;
        // the action
        public JoystickButtonAction ButtonAction = new PreSetAction();

        public override string ToString()
        {
            return string.Format("{0} Number {1}, Action {2}", GetType().Name, ButtonNumber, ButtonAction);
        }
    }
}
