namespace SolneDor.Base
{
	/// <summary>
	/// The camera's discrete trigger kinds, added to TextResourceID.DeviceTypes for a trigger's media id.
	/// </summary>
	public enum ScheduleCameraDiscrete : long
	{
		MotionDetection = 15,
	}
}
