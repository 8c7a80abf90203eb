using System.Collections.Generic;
using Lanratra.Media.Contract.Interfaces;

namespace Lanratra.Media.Contract.DataClasses
{
    /// <summary>
    /// Two identifiers name the same camera when camera and installation IDs match; the name is not compared.
    /// </summary>
    public class CameraIdentifierEqualityComparer : IEqualityComparer<ICameraIdentifier>
    {
        public bool Equals(ICameraIdentifier x, ICameraIdentifier y)
        {
            if (x == null || y == null)
                return x == y;
            return x.CameraId == y.CameraId && x.InstallationId == y.InstallationId;
        }

        public int GetHashCode(ICameraIdentifier obj)
        {
            return obj == null ? 0 : obj.CameraId.GetHashCode() ^ obj.InstallationId.GetHashCode();
        }
    }
}
