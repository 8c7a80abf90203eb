using System;

namespace SolneDor.Base.SpecialVideoServerDefinitions
{
    /// <summary>
    /// Special definition of the Axis M3007 fisheye camera. Their video sources are described completely by the device
    /// definition that the server delivers, so it stays as it is and the source names get no
    /// extension.
    /// </summary>
    public class ModifyAxisM3007Definition : IModifySpecialVideoServerDefinition
    {
        public void ModifySpecialVideoServerDefinition(ref DeviceDefinition deviceDefinition, int videoSourceEntryNr, ref String sourceNameExtension)
        {
        }
    }
}
