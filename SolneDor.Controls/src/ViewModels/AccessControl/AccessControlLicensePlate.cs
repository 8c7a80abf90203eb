/*
 * Carries the text of a single license plate as a settable property.
 */
namespace SolneDor.Controls.ViewModels.AccessControl
{
	public class AccessControlLicensePlate
	{
		public string Text { get; set; }
	}
}
