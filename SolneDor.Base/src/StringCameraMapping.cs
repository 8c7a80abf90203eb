/*
 * Serializable link from an identifier string to an entity and an installation; EntityID starts at
 * -1.
 */
using System;

namespace SolneDor.Base
{
    [Serializable]
    public class StringCameraMapping
    {
        public string IdentifierString = string.Empty;
        public long EntityID = -1;
        public Guid InstallationID = Guid.Empty;
    }
}
