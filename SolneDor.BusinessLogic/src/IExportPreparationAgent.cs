/*
 * Service agent for saved export preparations: it lists, sets and deletes them. The user token is
 * optional when listing and setting, and deleting takes none.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic
{
	public interface IExportPreparationAgent : IServiceAgent
	{
		MethodResult<IEnumerable<ExportPreparation>> GetExportPreparations(IToken userToken = null);
		Error SetExportPreparation(ExportPreparation preparedExport, IToken userToken = null);
		Error DeleteExportPreparation(ExportPreparation preparedExport);
	}
}
