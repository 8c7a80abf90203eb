namespace SolneDor.BusinessLogic.ViewerCore
{
    /// <summary>
    /// Class with constants that do not fit anywhere else.
    /// </summary>
    class ViewerConstants
    {
        /// <summary>
        /// Naming of the viewer config file
        /// </summary>
        internal const string ConfigPath = @"Viewer.conf.xml";
        /// <summary>
        /// Bounds of a single entity type range, kept as a pair.
        /// </summary>
        internal const long EntityTypeMobotixMin = 200200;
        internal const long EntityTypeMobotixMax = 200300;
    }
}
