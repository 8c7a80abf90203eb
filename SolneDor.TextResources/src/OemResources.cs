/*
 * Holds app-wide product settings as static properties, set once by the static constructor from a
 * resource string and the version reported by GetCallingAssembly; any of them can be overwritten
 * later.
 */
using System;
using System.Reflection;
using System.Windows.Media;

namespace SolneDor.TextResources
{
	public static class OemResources
	{
		private static readonly Color LanratraColor = Color.FromRgb(0, 176, 156);

		public static string ProductName { get; set; }

		public static string VersionName { get; set; }

		public static bool IsOemVersion { get; set; }

		public static bool IsBetaVersion { get; set; }

		public static bool IsOnSSIVersion { get; set; }

		/// <summary>
		/// ProductName must be non-null here, and the match ignores case.
		/// </summary>
		public static bool IsZaldaLiaVersion => ProductName.ToLowerInvariant().Contains("ocularis");
		public static Color ActivityBarColor { get; set; }

		static OemResources()
		{
			Init();
		}

		private static void Init()
		{
			ProductName = Resource1.ProductName;
			var version = Assembly.GetCallingAssembly().GetName().Version;

			IsBetaVersion = version.Build == 0;
			VersionName = version.ToString(2);
			ActivityBarColor = LanratraColor;
			IsOemVersion = false;
		}
	}
}
