using SolneDor.Base;
using GarneRia;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// An Adapter to handle VCA Adapters from different Vendors.
    /// Every class which implements this interface could parse the Vcaevent to an RMI-Alarm.
    /// </summary>
    public interface VcaAdapter
    {
        /// <summary>
        /// Convert method to handle VcaEvents
        /// </summary>
        TrackingDataTarget ConvertTarget(OV_Target ovt);
    }
}
