/*
 * Exposes the static EnvironmentUtils configuration and installation directory lookups through the
 * IInstallationDirectories interface.
 */
#pragma warning disable 1591

namespace SolneDor.Base
{
	public class InstallationDirectoriesAdapter : IInstallationDirectories
  {
    public string GetConfigurationDirectory()
    {
      return EnvironmentUtils.GetConfigurationDirectory();
    }

    public string GetInstallationDirectory()
    {
      return EnvironmentUtils.GetInstallationDirectory();
    }
  }
}
