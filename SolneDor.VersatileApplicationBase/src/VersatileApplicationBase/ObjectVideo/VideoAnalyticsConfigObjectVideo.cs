/*
 * Holds the object video analytics configuration as a VersatileApplicationConfig that reads and
 * writes through the given file system. GetAll returns its settings as two parallel arrays of
 * values and column names, while SetAll leaves reading a row to the base class.
 */
using System.Data;
using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase.ObjectVideo
{
    /// <summary>
    /// Represents the configration plugin for object video.
    /// </summary>
    public class VideoAnalyticsConfigObjectVideo : VersatileApplicationConfig
    {
        #region Methods
        /// <summary>
        /// Gets the table content as object and string.
        /// </summary>
        /// <param name="ob">The ob.</param>
        /// <param name="str">The string.</param>
        public override void GetAll(out object[] ob, out string[] str)
        {
            // Each value's position must match its column name in str, so both arrays are
            // reordered together.
            ob = new object[]
                {
                    ConfigID,
                    Name,
                    ServiceID,
                    ModulIP,
                    ServerIP,
                    ModulPort,
                    Port,
                    ServerPort,
                    LastChanges,
                    Force32Bit,
                    RestartMode
                };

            // Force32Bit is stored under the column "x86" and RestartMode under "PeriodicRestart",
            // so these names differ from the properties.
            str = new[]
                {
                    "ConfigID",
                    "Name",
                    "ServiceID",
                    "ModulIP",
                    "ServerIP",
                    "ModulPort",
                    "Port",
                    "ServerPort",
                    "LastChanges",
                    "x86",
                    "PeriodicRestart"
                };
        }

        /// <summary>
        /// Sets all.
        /// </summary>
        /// <param name="row">The row.</param>
        protected override void SetAll(DataRow row)
        {
            // Adds no row handling of its own.
            base.SetAll(row);
        }
        #endregion

        #region Constructors
        public VideoAnalyticsConfigObjectVideo(IFileSystem fileSystem) : base(fileSystem)
        {
            // Set after the base constructor runs, so these values replace any it assigned.
            Name = "Analytics & Counting";
            Tablename = "BrateRioObjectVideo";
        }
        #endregion
    }
}
