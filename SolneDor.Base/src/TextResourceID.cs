namespace SolneDor.Base
{
	/// <summary>
	/// Bases of the text resource ids that entities carry as their media id; a trigger's id is its
	/// base plus its kind (the add-hardware helper gives the motion detection trigger 10015).
	/// </summary>
	public enum TextResourceID : long
	{
		DeviceTypes = 10000,
	}
}
