/*
 * Declares reading, saving and deleting personal grid layers. Each call takes an optional token
 * that defaults to null, and the agent also handles heavyweight events and proxy switches.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IPersonalLayersAgent : IDisposable, IServiceAgent, IHeavyweightEventHandler
    {
        MethodResult<IEnumerable<GridLayerEntity>> GetPersonalLayers(IToken userToken = null);

        Error SetPersonalLayer(GridLayerEntity personalLayer, IToken userToken = null);

        Error DeletePersonalLayer(GridLayerEntity personalLayer, IToken userToken = null);
    }
}
