/*
 * A generic analytics channel device built on the same base as the active variant, but with active
 * processing passed as false; all other arguments pass straight through.
 */
using Newtonsoft.Json;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;
using SolneDor.VcaApi;

namespace SolneDor.VersatileApplicationBase.GenericAnalytics
{
    public class ChannelGenericPassive : ExtensionDeviceGeneric
    {
        public ChannelGenericPassive(IEntityAgent entityAgent, long id, ApiChannel channel, GenericAnalyticsRuntime runtime) : base(entityAgent, id, channel, false, runtime: runtime)
        {
        }
    }

}
