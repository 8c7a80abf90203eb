using System.Runtime.CompilerServices;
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
    /// This class is used as a post-DVR Server Post Processing Plugin
    /// </summary>
    public class ChannelGenericPassive : ExtensionDeviceGeneric
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="channel"></param>
        public ChannelGenericPassive(long id, ApiChannel channel) : base(id, channel, false)
        {
        }
    }
}
