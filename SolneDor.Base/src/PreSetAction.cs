using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SolneDor.Base
{
	/// <summary>
	/// Action bound to a joystick button
	/// </summary>
	public class PreSetAction : JoystickButtonAction
	{
		/// <summary>
		/// Fixes the category and type, so a deserialized instance is always a preset action.
		/// </summary>
		public PreSetAction()
		{
			Category = JoystickButtonActionCategory.PTZAction;
			Type = JoystickButtonActionType.PTZPreset;
		}

		/// <summary>
		/// Preset index of the preset to call
		/// </summary>
		public int PresetIndex;

		/// <summary>
		/// Entity ID of the entity whose data to display
		/// </summary>
		public long EntityID;
	}

}
