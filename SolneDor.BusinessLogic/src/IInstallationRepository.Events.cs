/*
 * Part of the partial IInstallationRepository. It declares events for incoming heavyweight events
 * and for per-installation connection, authorization and license changes, plus lookup of an
 * installation facade by ID.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public partial interface IInstallationRepository : IDisposable
    {
        event Action<HeavyweightEvent> HeavyweightEventReceived;

        event Action<Guid, ConnectionState> ConnectionStateChanged;
        event Action<Guid> AuthorizationChanged;
        event Action<Guid> LicenseChanged;
        
        InstallationFacade GetInstallation(Guid installationId);

    }
}
