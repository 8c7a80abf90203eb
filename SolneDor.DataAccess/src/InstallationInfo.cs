/*
 * Bundles an installation's version, in byte and string form, with its Guid.
 */
using System;

namespace SolneDor.DataAccess
{
    public class InstallationInfo
    {
        public byte[] VersionAsByte;
        /// <summary>
        /// Only the string form is readonly, so the byte array and the Guid can still be reassigned
        /// after construction.
        /// </summary>
        public readonly string VersionAsString;
        public Guid Guid;

        public InstallationInfo(byte[] versionAsByte, string versionAsString, Guid guid)
        {
            VersionAsByte = versionAsByte;
            VersionAsString = versionAsString;
            Guid = guid;
        }
    }
}
