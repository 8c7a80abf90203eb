/*
 * Attribute whose Description text is looked up by resource name at each read instead of being
 * stored.
 */
using System.ComponentModel;

namespace SolneDor.Base
{
	public class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _resourceName;

		public LocalizedDescriptionAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string Description
		{
			// ResourceManager.GetString with no culture uses the current UI culture, so the text
			// follows it.
			get { return TextResources.Resource1.ResourceManager.GetString(_resourceName); }
		}
	}
}
