/*
 * Returns the demux from UDPUnicastDemux.GetInstance when multicast is off, otherwise the one from
 * UDPMulticastDemux.GetInstance.
 */
using SolneDor.Base;
using System.IO.Abstractions;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class UDPDemuxManager : IUDPDemuxManager
    {
        public IUDPDemux GetInstance(bool multicastEnabled)
        {
            if (!multicastEnabled)
            {
                return UDPUnicastDemux.GetInstance();
            }
            return UDPMulticastDemux.GetInstance();
        }
    }
}
