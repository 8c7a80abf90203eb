/*
 * Copies the portable viewer executable from the installation's Tools/ExportTools folder into an
 * export root folder.
 */
using System.IO;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	internal class ExportToolHelper
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ExportToolHelper));

		internal void CopyPortableViewer(string exportRootPath)
		{
			string installationPath = EnvironmentUtils.GetInstallationDirectory();
			string toolsPath = FileUtils.CombinePath(installationPath, "Tools", "ExportTools");

			var portableViewerInfo = new FileInfo(Path.Combine(toolsPath, "VMS_PortableViewer.exe"));

			// A missing viewer is not an error: the method returns without logging or copying.
			if (!portableViewerInfo.Exists)
			{
				return;
			}

			string toPath = Path.Combine(exportRootPath, portableViewerInfo.Name);
			try
			{
				// Passing true overwrites a viewer left by an earlier export. Any failure, such as
				// a missing target folder or denied access, is logged and not rethrown.
				portableViewerInfo.CopyTo(toPath, true);
			}
			catch (System.Exception e)
			{
				Log.Error("CopyPortableViewer", "VMS_PortableViewer.exe could not be copied to " + toPath + "! " + e.Message);
			}
		}
	}
}
