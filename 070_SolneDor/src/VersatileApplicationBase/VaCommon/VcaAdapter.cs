using SolneDor.DVRPluginBase;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Data;
using SolneDor.BusinessLogic.Data.Objects;
using SolneDor.Base;
using SolneDor.BusinessLogic.ServerExtension;
using GarneRia;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public interface VcaAdapter
    {
        /// <summary>
        /// Maps one onboard analytics target to the system's tracking-target record;
        /// implementations supply the conversion.
        /// </summary>
        TrackingDataTarget ConvertTarget(OV_Target ovt);
    }
}
