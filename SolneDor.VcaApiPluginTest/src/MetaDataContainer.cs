/*
 * Extends MetaData with a list of tracking objects that starts empty, never null.
 */
using SolneDor.VcaApi;
using System.Collections.Generic;

namespace SolneDor.VcaApiPluginTest
{
    public class MetaDataContainer : MetaData
    {
        public List<TrackingObject> AlertTargets = new List<TrackingObject>();
    }
}
