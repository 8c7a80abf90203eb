namespace SolneDor.Base
{
	public enum ControlMode
	{
		Unknown,
		VIDEOWALL,
		VOIP,
		BUTTONS,
		PHONE,
		PTZ,
		PATROLS,
		ALARMLIST,
		SYSTEMLIST,
	}
}
