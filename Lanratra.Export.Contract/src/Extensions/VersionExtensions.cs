using System;
using Lanratra.Export.Contract.Entities;


namespace Lanratra.Export.Contract.Extensions
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Keeps only Major and Minor; Build and Revision are dropped.
        /// </summary>
        public static Entities.Version ToSerializableVersion(this System.Version version)
        {
            return new Entities.Version() { Major = version.Major, Minor = version.Minor };
        }
    }
}
