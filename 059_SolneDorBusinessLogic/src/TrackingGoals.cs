using System;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Domain;
using SolneDor.DataAccess.Entities;
using SolneDor.DataAccess.Enums;
using SolneDor.DataAccess.Relations;
using SolneDor.BusinessLogic.Types;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Cachelayer;
using SolneDor.BusinessLogic.Managers;
using SolneDor.Base;
using SolneDor.Base.CustomEventArgs;
using SolneDor.Base.Aspects;
using SolneDor.Base.Misc;
using SolneDor.BusinessLogic.WCF.Services;
using SolneDor.BusinessLogic.CustomException;
using System.Data.SqlClient;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Default implementation that passes every lookup straight to the static
    /// BlobEntityRelationManager, so callers can depend on the interface and swap in another
    /// lookup.
    /// </summary>
    public class DefaultBlobEntityRelationManager : IBlobEntityRelationManager
    {
        public BlobEntityRelationEntry GetFirstBlobEntityRelationEntry(Guid installationID, long sourceID, BlobEntityRelationType type)
        {
            return BlobEntityRelationManager.GetFirstBlobEntityRelationEntry(installationID, sourceID, type);
        }
    }

    /// <summary>
    /// Reply from the licence service; the parameterless constructor leaves License null, so
    /// readers must check it before use.
    /// </summary>
    public class LicenseServiceResponse
    {
        public byte[] License;

        public LicenseServiceResponse() { }

        public LicenseServiceResponse(byte[] license)
        {
            License = license;
        }
    }

    public class LPRGenericDataFieldHeader
    {
        /// <summary>
        /// Starts empty rather than null so Title never returns null when the field is left at its
        /// default.
        /// </summary>
        public string TitleProperty = "";
        public string Title
        {
            get
            {
                return TitleProperty;
            }
        }
        /// <summary>
        /// -1 marks a header whose column position has not been set; the constructor always
        /// overwrites it.
        /// </summary>
        public int Index = -1;
        public bool Obligation;
        /// <summary>
        /// Defaults to true so a header is searchable unless the constructor says otherwise.
        /// </summary>
        public bool Searchable = true;

        public LPRGenericDataFieldHeader(int index, string title, bool obligatory, bool searchable)
        {
            Index = index;
            TitleProperty = title;
            Obligation = obligatory;
            Searchable = searchable;
        }
    }
}
