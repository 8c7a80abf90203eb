using System;

namespace SolneDor.UpdateServer
{
    /// <summary>
    /// The update information for 32 and 64 bit and the patch information, handed over together.
    /// </summary>
    [Serializable]
    public class InfoPackage
    {
        public UpdateInformation UpdateInformation;
        public UpdateInformation UpdateInformation64;
        public PatchInformation PatchInformation;
    }
}
