/*
 * Reads, writes and deletes export preparations through the core service proxy. The proxy must be
 * supplied through Init or SwitchToNewProxy before any call. Get and set use the caller's token
 * when one is given and otherwise one from the supplied token function, while delete sends no
 * token.
 */
using System;
using SolneDor.DataAccess;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    public class ExportPreparationAgent : IExportPreparationAgent, IServiceAgent
    {
        private readonly IEntityAgent _entityAgent;
        private ICoreServiceProxy _proxy;
        private readonly Func<IToken> _getToken;

        public ExportPreparationAgent(IEntityAgent entityAgent, Func<IToken> getToken)
        {
            _getToken = getToken;

            _entityAgent = entityAgent;
        }

        public Error Init(ICoreServiceProxy proxy)
        {
            _proxy = proxy;
            return Error.OK;
        }

        public MethodResult<IEnumerable<ExportPreparation>> GetExportPreparations(IToken userToken = null)
        {
            IToken usedToken = userToken ?? _getToken.Invoke();
            var allEntities = _proxy.GetExportPreparations(usedToken.SerializedToken, VmsTimeout.Default);
            // A failed proxy call returns its error with no value, and nothing is converted.
            if (allEntities.Result != Error.OK) return new MethodResult<IEnumerable<ExportPreparation>>(allEntities.Result);

            // Each returned entity is converted using the entity agent's parent type lookup and
            // cast to ExportPreparation, so an entity of another type throws InvalidCastException;
            // ToList converts them all before returning.
            var preparationList = allEntities.ReturnValue.Select((VMSEntity entity) => (ExportPreparation)HeavyweightEntity.FromVMSEntity(entity, _entityAgent.GetParentEntityType)).ToList();
            return new MethodResult<IEnumerable<ExportPreparation>>(Error.OK, preparationList);
        }

        public Error SetExportPreparation(ExportPreparation preparedExport, IToken userToken = null)
        {
            IToken usedToken = userToken ?? _getToken.Invoke();
            // The preparation is converted back to its transport form before sending, and the
            // proxy's error is returned unchanged.
            Error result = _proxy.SetExportPreparation(usedToken.SerializedToken, preparedExport.ToVMSEntity(), VmsTimeout.Default);
            return result;
        }

        public Error DeleteExportPreparation(ExportPreparation preparedExport)
        {
            return _proxy.DeleteEntity(preparedExport.ID, VmsTimeout.Default);
        }

        public Error SwitchToNewProxy(ICoreServiceProxy proxy)
        {
            _proxy = proxy;
            return Error.OK;
        }
    }
}
