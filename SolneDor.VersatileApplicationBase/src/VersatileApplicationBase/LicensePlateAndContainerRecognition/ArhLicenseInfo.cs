using System.Runtime.InteropServices;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    /// <summary>
    /// One licence record of the plate-reader engine's native licence query (FindLicenses4Engine): the device that
    /// carries it and the licence on it, as the engine's licence info holds them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ArhLicenseInfo
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string DevTypeStr;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string LicDesc;

        public int LicType;
        public uint LicID;
        public uint DevSerial;
        public int DevType;
    }
}
