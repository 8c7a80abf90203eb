/*
 * A named polygon of 2D points, filled by MetaDataParser from a ZONE element.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.SafeZone.MetaData
{
    public class AlertZone
    {
        public readonly List<SafeZonePoint> Points = new List<SafeZonePoint>();
        public String Name;
    }
}
