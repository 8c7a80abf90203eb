/*
 * Read-only view of a license plate lane with its plate lists, cameras, layers and offset.
 */
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public interface ILprLane
    {
        long ID { get; }
        string Name { get; }
        List<LicensePlateGroupList> Lists { get; }
        /// <summary>
        /// Each wrong time, wrong lane and unknown plate trigger id has a settable value beside a
        /// read-only Calibration value.
        /// </summary>
        long TriggerIDWrongTimeCalibration { get; }
        long TriggerIDWrongTime { get; set; }
        long TriggerIDWrongLaneCalibration { get; }
        long TriggerIDWrongLane { get; set; }
        long TriggerIDUnknownLicensePlateCalibration { get; }
        long TriggerIDUnknownLicensePlate { get; set; }
        long Offset { get; }
        List<long> Cams { get; }
        List<long> Layers { get; }
    }
}
