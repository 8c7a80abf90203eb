/*
 * Collects internal viewer constants: the configuration file name and the bounds of a range of
 * entity type numbers.
 */
namespace SolneDor.BusinessLogic
{
  // ReSharper disable once InconsistentNaming
  internal class ViewerConstants
  {
    internal const string ConfigPath = "Viewer.conf.xml";
    internal const long EntityTypeMobotixMin = 200200;
    internal const long EntityTypeMobotixMax = 200300;
  }
}
