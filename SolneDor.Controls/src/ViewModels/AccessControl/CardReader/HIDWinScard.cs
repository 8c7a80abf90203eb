using System;
using System.Runtime.InteropServices;

namespace SolneDor.Controls.ViewModels.AccessControl.CardReader
{
    /// <summary>
    /// The smart card API of Windows (winscard.dll, PC/SC) through which the card reader on the operator's desk is
    /// polled. Where the library is missing a call throws DllNotFoundException, which the card reader manager catches.
    /// </summary>
    public static class HIDWinScard
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SCardReaderState
        {
            public string RdrName;
            public IntPtr UserData;
            public int RdrCurrState;
            public int RdrEventState;
            public int ATRLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public byte[] ATRValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SCardIoRequest
        {
            public int dwProtocol;
            public int cbPciLength;
        }

        [DllImport("winscard.dll")]
        public static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport("winscard.dll")]
        public static extern int SCardReleaseContext(IntPtr hContext);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi, EntryPoint = "SCardGetStatusChangeA")]
        public static extern int SCardGetStatusChange(IntPtr hContext, int dwTimeout, ref SCardReaderState rgReaderStates, int cReaders);

        [DllImport("winscard.dll", CharSet = CharSet.Ansi, EntryPoint = "SCardConnectA")]
        public static extern int SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, ref IntPtr phCard, ref IntPtr pdwActiveProtocol);

        [DllImport("winscard.dll")]
        public static extern int SCardTransmit(IntPtr hCard, ref SCardIoRequest pioSendPci, byte[] pbSendBuffer, int cbSendLength, ref SCardIoRequest pioRecvPci, byte[] pbRecvBuffer, ref int pcbRecvLength);

        [DllImport("winscard.dll")]
        public static extern int SCardDisconnect(IntPtr hCard, int dwDisposition);
    }
}
