using System.Collections.Generic;
using System;

namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// Version 02 of the basic ACS plugin API. This version allows for equipping areas and/or zones of a system in addition to normal doors.
    /// </summary>
    public interface ACSPluginVersion02 : ACSPlugin // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Gets a dictionary containing all areas that this system manages.
        /// The unique ID ist the key to the areas dictionary, it corresponds to the .ID property of the given ACSArea object.
        /// </summary>
        Dictionary<long, ACSArea> Areas { get; }

        /// <summary>
        /// Gets a dictionary containing all zones that this system manages.
        /// The unique ID ist the key to the zones dictionary, it corresponds to the .ID property of the given ACSZone object.
        /// </summary>
        Dictionary<long, ACSZone> Zones { get; }

        /// <summary>
        /// Returns this area's current state.
        /// </summary>
        /// <param name="areaID">The ID of the area.</param>
        /// <param name="areaState">The area state.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError GetAreaState(long areaID, out ACSAreaState areaState);

        /// <summary>
        /// Returns this zone's current state.
        /// </summary>
        /// <param name="zoneID">The ID of the zone.</param>
        /// <param name="zoneState">The zone state.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError GetZoneState(long zoneID, out ACSZoneState zoneState);

        /// <summary>
        /// Registers the given callback for future events of a given type.
        /// </summary>
        /// <param name="areaID">The ID of the area.</param>
        /// <param name="areaEvent">The area event to register for.</param>
        /// <param name="callback">The callback to use.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError RegisterForAreaEvents(long areaID, ACSAreaEvent areaEvent, Action<long, ACSAreaEvent, string, long> callback);

        /// <summary>
        /// Registers the given callback for future events of a given type.
        /// </summary>
        /// <param name="zoneID">The ID of the zone.</param>
        /// <param name="zoneEvent">The zone event to register for.</param>
        /// <param name="callback">The callback to use.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError RegisterForZoneEvents(long zoneID, ACSZoneEvent zoneEvent, Action<long, ACSZoneEvent, string, long> callback);

        /// <summary>
        /// Deregisters the given callback, i.e. no future event 
        /// via this callback will occur.
        /// </summary>
        /// <param name="areaID">The ID of the area.</param>
        /// <param name="areaEvent">The event to register for.</param>
        /// <param name="callback">The callback method to be called when the event fires.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError DeregisterForAreaEvents(long areaID, ACSAreaEvent areaEvent, Action<long, ACSAreaEvent, string, long> callback);

        /// <summary>
        /// Deregisters the given callback, i.e. no future event 
        /// via this callback will occur.
        /// </summary>
        /// <param name="zoneID">The ID of the zone.</param>
        /// <param name="zoneEvent">The event to register for.</param>
        /// <param name="callback">The callback method to be called when the event fires.</param>
        /// <returns>Returns an ACSError.</returns>
        ACSError DeregisterForZoneEvents(long zoneID, ACSZoneEvent zoneEvent, Action<long, ACSZoneEvent, string, long> callback);
    }
}
