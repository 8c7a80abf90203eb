using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SolneDor.Base
{
	/// <summary>
	/// Action bound to a joystick button for solnedor buttons
	/// </summary>
	public class SolneDorButtonAction : JoystickButtonAction
	{
		public SolneDorButtonAction()
		{
			// Category and type are fixed here, so a deserialized instance is always a SolneDor
			// button action.
			Category = JoystickButtonActionCategory.SolneDorButton;
			Type = JoystickButtonActionType.SolneDorButton;
		}

		/// <summary>
		/// Entity ID of the entity whose data to display
		/// </summary>
		public long EntityID;
	}

}
