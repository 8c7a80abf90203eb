using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SolneDor.Base
{
	/// <summary>
	/// Action bound to a joystick button for showing a camera
	/// </summary>
	public class ShowCameraAction : ShowEntityAction
	{
		public ShowCameraAction()
		{
			// Category and type are set to ShowCamera, replacing whatever the base class sets.
			Category = JoystickButtonActionCategory.ShowCamera;
			Type = JoystickButtonActionType.ShowCamera;
		}

		/// <summary>
		/// Indicates whether the camera will be shown as a flyout
		/// </summary>
		public bool ShowInFlyout;
	}
}
