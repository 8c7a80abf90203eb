/*
 * Declares one conversion from an OV_Target into a TrackingDataTarget, left for implementing
 * classes to supply.
 */
using SolneDor.DVRPluginBase;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using GarneRia;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public interface VcaAdapter
    {
        TrackingDataTarget ConvertTarget(OV_Target ovt);
    }
}
