/*
 * Maps an analytics entity type to a new channel object for that product tier. Both counting types
 * share one class, and any other type yields null, so callers must check the result before use.
 */
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    public static class GenericAnalyticsChannelFactory
    {
        public static GenericAnalyticsChannel GetGenericAnalyticsChannel(EntityType type)
        {
            GenericAnalyticsChannel channel = null;

            switch (type)
            {
                //VCA Entity Types
                case EntityType.ETDStrukturVideoAnalyse_OV200Basic:
                    channel = new GenericAnalyticsChannelOvBasic();
                    break;
                case EntityType.ETDStrukturVideoAnalyse_OV200Premium:
                    channel = new GenericAnalyticsChannelOv200Premium();
                    break;
                case EntityType.ETDStrukturVideoAnalyse_OV1000Enterprise:
                    channel = new GenericAnalyticsChannelOv1000Enterprise();
                    break;
                case EntityType.ETDStrukturVideoAnalyse_OVCountingPremium:
                // Premium counting falls through and gets the same enterprise counting channel.
                case EntityType.ETDStrukturVideoAnalyse_OVCountingEnterprise:
                    channel = new GenericAnalyticsChannelOvCountingEnterprise();
                    break;
                // Unmapped types leave channel null.
                default:
                    break;
            }

            return channel;
        }
    }
}
