using System;
using System.Diagnostics;
using System.Reflection;

namespace SolneDor.Base
{
	/// <summary>
	/// Provides information about the product BMS
	/// </summary>
	public static class ProductInfo
	{
		/// <summary>
		/// Gets or sets information about the product the code is running in
		/// </summary>
		/// <remarks>
		/// Set this to correct value when BMS starts!
		/// </remarks>
		public static Product CurrentProduct;

		/// <summary>
		/// Returns true, if the current product is Ocularis Client or Server; otherwise false.
		/// </summary>
		public static bool CurrentProductIsOcualris
		{
			get { return (CurrentProduct == Product.OcularisClient || CurrentProduct == Product.OcularisServer); }
		}

		/// <summary>
		/// Sets the current product of this instance
		/// </summary>
		/// <param name="p"></param>
		public static void SetCurrentProduct(Product p)
		{
			CurrentProduct = p;
		}

		/// <summary>
		/// Gets the current product version from major version build
		/// (as it is specified in project properties)
		/// </summary>
		/// <returns>Major version build int array</returns>
		public static int[] GetCurrentProductVersion()
		{
			return GetProductVersion(CurrentProduct);
		}

		/// <summary>
		/// Gets the product version from major version build
		/// (as it is specified in project properties)
		/// </summary>
		/// <param name="p"></param>
		/// <returns>Major version build int array</returns>
		public static int[] GetProductVersion(Product p)
		{
			// This takes the version of the assembly that defines ProductInfo, not the host
			// executable, and ignores p.
			Version version = typeof(ProductInfo).Assembly.GetName().Version;
			return new int[] { version.Major, version.Minor, version.Build };
		}

		/// <summary>
		/// Gets the product version from major version build including the patch level 
		/// (e.g. 7,4,4_08)
		/// </summary>
		/// <param name="p"></param>
		/// <returns>Major version build int array, followed by the patch level</returns>
		public static int[] GetProductVersionWithPatch(Product p)
		{
			int[] versionPieces = GetProductVersion(p);
			int patchLevel = GetProductPatchLevel(p);

			return new int[] { versionPieces[0], versionPieces[1], versionPieces[2], patchLevel };
		}

		/// <summary>
		/// Gets a formatted product version string 
		/// based on official SolneDor scheme: Major.Minor.Build*_Patch (eg. 7.4.3_15, 7.4.3)
		/// </summary>
		/// <returns>Formatted product version string</returns>
		public static string GetFormattedCurrentProductVersion()
		{
			return GetFormattedProductVersion(CurrentProduct);
		}

		/// <summary>
		/// Gets a formatted product version string 
		/// based on official SolneDor scheme: Major.Minor.Build*_Patch (eg. 7.4.3_15, 7.4.3, 7.4.4_14)
		/// </summary>
		/// <param name="p">Represents the product to get the version string.</param>
		/// <returns>Formatted product version string</returns>
		public static string GetFormattedProductVersion(Product p)
		{
			int[] versionPieces = GetProductVersion(p);
			int patchLevel = GetProductPatchLevel(p);

			// The patch is padded to two digits, so patch 8 becomes 7.4.4_08. A patch of 0 is left
			// out entirely.
			if (patchLevel > 0)
				return string.Format("{0}.{1}.{2}_{3:00}", versionPieces[0], versionPieces[1], versionPieces[2], patchLevel);
			else
				return string.Format("{0}.{1}.{2}", versionPieces[0], versionPieces[1], versionPieces[2]);
		}

		/// <summary>
		/// Gets the current patch version (that is, patch level) of the application
		/// </summary>
		/// <returns>Patch level</returns>
		public static int GetCurrentProductPatchLevel()
		{
			return GetProductPatchLevel(CurrentProduct);
		}

		/// <summary>
		/// Gets the patch version (that is, patch level) of the specified product
		/// </summary>
		/// <param name="p">The product to query the path level or version</param>
		/// <returns>Patch level</returns>
		public static int GetProductPatchLevel(Product p)
		{
			// The patch level is stored in the .exe or .dll file, which is returned by the
			// call to GetExecutingAssembly. It may be the patch level of the main processes EXE, or
			// that of a plug-in DLL.

			int iPatchLevel = 0;

			try
			{
				// The private part of the file version is truncated to a byte, so values above 255
				// wrap around (for example, 260 becomes 4). Any failure is logged and yields 0.
				iPatchLevel = (byte)FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FilePrivatePart;
			}
			catch (Exception e)
			{
				Log.Info("GetProductPatchLevel", e.GetType().Name + " while trying to determine patch level: " + e.Message);
			}

			return iPatchLevel;
		}

		#region ILogger
		private readonly static ILogger Log = LoggerFactory.GetLogger(typeof(ProductInfo));
		#endregion
	}
}
