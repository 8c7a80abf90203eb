using System;

namespace SolneDor.Base.SpecialVideoServerDefinitions
{
    /// <summary>
    /// Special definition of the Axis video encoders M7010, M7014, P7210, P7214, P7224 and M7016. Their video sources are described completely by the device
    /// definition that the server delivers, so it stays as it is and the source names get no
    /// extension.
    /// </summary>
    public class ModifyAxis7000Definition : IModifySpecialVideoServerDefinition
    {
        public void ModifySpecialVideoServerDefinition(ref DeviceDefinition deviceDefinition, int videoSourceEntryNr, ref String sourceNameExtension)
        {
        }
    }
}
