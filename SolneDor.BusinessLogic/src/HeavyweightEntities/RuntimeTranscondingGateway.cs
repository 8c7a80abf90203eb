using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeTranscondingGateway : RuntimeVersatileApplication
    {
        private const string Class = "RuntimeTranscondingGateway";

        protected override string GetName()
        {
            return "RuntimeTranscondingGateway<" + Name + "/" + ID + ">";
        }

        public List<long> CMsToUse = new List<long>();

        public long MaxChannelCount = 20; // defines how many streams are allowed
        public long CurrentChannelCount = 0; // number of streams which are open

        public long RTSPMinimumPort = 555; // first port to use to connect to RTSP server
        public long RTSPMaximumPort = 595; // last port to use to connect to RTSP server

        public RuntimeTranscondingGateway()
        {
        }
    }
}
