// Stand-in for the stream reading of DevExpress.Xpf.Core.Native (DevExpress.Xpf.Core) that 061's
// LoadBasicExportFromFile calls on the export settings file it opens: reads the rest of a stream as text.
using System.IO;

namespace DevExpress.Xpf.Core.Native
{
    public static class StreamHelper
    {
        // The reader is left open: the caller's using closes the stream.
        public static string ReadString(this Stream stream) => new StreamReader(stream).ReadToEnd();
    }
}
