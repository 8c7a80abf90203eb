/*
 * Declares the current license, license checks for an entity or a button, and a change event
 * carrying installation ID and event type.
 */
using System;
using SolneDor.Base;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface ILicenseAgent : IHeavyweightEventHandler, IServiceAgent
    {
        License.License CurrentLicense { get; set; }
        bool IsLicensed(LightweightEntity entity);
        bool IsButtonLicensed(HeavyweightEntities.Button button);
        event Action<Guid, EventType> LicenseChanged;
    }
}
