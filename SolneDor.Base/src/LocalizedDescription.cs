/*
 * Supplies a DescriptionAttribute whose text is looked up by resource name on every read of
 * Description, so it follows the current UI culture.
 */
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using System.Text;

namespace SolneDor.Base
{
	public class LocalizedDescription : System.ComponentModel.DescriptionAttribute
	{
		private readonly string resourceName;

		public LocalizedDescription(string resourceName)
		{
			this.resourceName = resourceName;
		}

		public override string Description
		{
			get
			{
				return SolneDor.TextResources.Resource1.ResourceManager.GetString(resourceName);
			}
		}
	}
}
