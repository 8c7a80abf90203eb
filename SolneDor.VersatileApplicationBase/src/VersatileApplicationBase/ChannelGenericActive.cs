using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Activation;
using SolneDor.Base;
using SolneDor.DVRPluginAPI;
using SolneDor.DVRPluginAPI.ChannelGate;
using SolneDor.Media;
using SolneDor.Media.Data;
using SolneDor.Media.EncoderSpecific;
using SolneDor.VcaApi;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Generic Active Class
    /// This class is used for triggering events through a vEx
    /// </summary>
    public class ChannelGenericActive : ExtensionDeviceGeneric
    {
        /// <summary>
        /// This is a default constructor for an active generic channel
        /// </summary>
        /// <param name="id"></param>
        /// <param name="channel"></param>
        public ChannelGenericActive(long id, ApiChannel channel) : base(id, channel, true)
        {}
    }
}
