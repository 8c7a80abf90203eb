/*
 * Holds video encoder subtype GUIDs as static fields for identifying encoder formats; the MJPEG
 * one comes from DirectShowLib's MediaSubType and the rest are built from fixed strings.
 */
using DirectShowLib;

namespace SolneDor.Media
{
    public class EncoderFormat
    {
        static public System.Guid MJPEG = MediaSubType.MJPG;
        static public System.Guid Mpeg4DX50 = new System.Guid("30355844-0000-0010-8000-00aa00389b71");
        static public System.Guid Mpeg4XVID = new System.Guid("44495658-0000-0010-8000-00aa00389b71");
        static public System.Guid Mpeg4DIVX = new System.Guid("58564944-0000-0010-8000-00aa00389b71");
        static public System.Guid MicrosoftVideo1 = new System.Guid("4D415243-0000-0010-8000-00AA00389B71");
        static public System.Guid Cinepak = new System.Guid("64697663-0000-0010-8000-00AA00389B71");
        static public System.Guid DVEncoder = new System.Guid("64737664-0000-0010-8000-00AA00389B71");
        static public System.Guid FFDShowEncoder = new System.Guid("5634504d-0000-0010-8000-00AA00389B71");
    }
}
