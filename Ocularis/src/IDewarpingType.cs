/*
 * Describes a dewarping type: supported orientations, a reference string, a GUID string and
 * whether calibration is required.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ocularis
{
    [ComVisible(true)]
    public interface IDewarpingType
    {
        [ComVisible(false)]
        IEnumerable<int> GetSupportedDewarpingOrientations();

        string GetDewarpingReference();

        bool RequireCalibration();

        string GetDewarpingGUID();
    }
}
