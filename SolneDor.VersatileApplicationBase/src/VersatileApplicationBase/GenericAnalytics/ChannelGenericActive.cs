/*
 * A channel device built on the generic extension device with active processing turned on; the
 * runtime is passed through unchanged.
 */
using RestSharp.Extensions;

namespace SolneDor.VersatileApplicationBase.GenericAnalytics
{
    public class ChannelGenericActive : ExtensionDeviceGeneric
    {
        public ChannelGenericActive(BusinessLogic.IEntityAgent entityAgent, long id, VcaApi.ApiChannel channel, GenericAnalyticsRuntime runtime) : base(entityAgent, id, channel, activeProcessing: true, runtime: runtime)
        {

        }
    }
}
