using System;
using System.Xml.Serialization;

namespace SolneDor.Base
{
	/// <summary>
	/// Action bound to link a joystick button with a control location
	/// </summary>
	[XmlInclude(typeof(ShowCameraAction))]
	public class ShowEntityAction : JoystickButtonAction
	{

		/// <summary>
		/// Entity ID of the entity whose data to display 
		/// </summary>
		public long EntityID;

		/// <summary>
		/// Index of the form to display the entity in
		/// </summary>
		public int FormIndex;
	}

}
