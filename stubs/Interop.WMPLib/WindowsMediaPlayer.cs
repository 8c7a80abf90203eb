// Stand-in for the Windows Media Player COM interop assembly (Interop.WMPLib): only the members
// that the project's files call. The player is a COM server that can't be had here, so creating
// one fails as on a machine without Windows Media Player; the caller then plays .wav files only.
using System.Runtime.InteropServices;

namespace WMPLib
{
    public class WindowsMediaPlayer
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public WindowsMediaPlayer()
        {
            throw new COMException("Windows Media Player is not installed.", REGDB_E_CLASSNOTREG);
        }

        public string URL { get; set; }

        public IWMPSettings settings { get; }

        public IWMPControls controls { get; }
    }

    public interface IWMPSettings
    {
        int volume { get; set; }

        void setMode(string bstrMode, bool varfMode);
    }

    public interface IWMPControls
    {
        void play();

        void stop();
    }
}
