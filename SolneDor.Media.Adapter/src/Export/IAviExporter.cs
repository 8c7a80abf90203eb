/*
 * Starts AVI exports from settings and a token, returns an identifier for CancelAviExport, and
 * lists the available encoders.
 */
using System.Collections.Generic;
using Lanratra.Media.Contract.Enums;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.Adapter.Export
{
    public interface IAviExporter
    {
        object BeginAviExport(AviExportSettings aviExportSettings, IToken token, ISequenceParser sequenceParser = null);

        void CancelAviExport(object identifier);

        IEnumerable<AviEncoder> GetAviEncoders();
    }
}
