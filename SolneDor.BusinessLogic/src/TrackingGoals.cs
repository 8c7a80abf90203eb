/*
 * Holds small business-logic types: an adapter that passes blob-entity relation lookups to
 * BlobEntityRelationManager, a holder for license bytes, and the header of one generic data field.
 */
using System;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using System.Data.SqlClient;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Implements IBlobEntityRelationManager by delegating to a single BlobEntityRelationManager
    /// built at construction.
    /// </summary>
    public class DefaultBlobEntityRelationManager : IBlobEntityRelationManager
    {
        private readonly BlobEntityRelationManager _manager;

        /// <summary>
        /// With no argument, the installation repository is the instance returned by
        /// InstallationManager.GetInstance().
        /// </summary>
        public DefaultBlobEntityRelationManager() : this(InstallationManager.GetInstance())
        {
        }

        public DefaultBlobEntityRelationManager(IInstallationRepository installationRepository)
        {
            _manager = new BlobEntityRelationManager(installationRepository);
        }

        public BlobEntityRelationEntry GetFirstBlobEntityRelationEntry(Guid installationID, long sourceID, BlobEntityRelationType type)
        {
            return _manager.GetFirstBlobEntityRelationEntry(installationID, sourceID, type);
        }
    }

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
        public string TitleProperty = "";
        /// <summary>
        /// Read-only view of TitleProperty, which is still a public field and can be written
        /// directly.
        /// </summary>
        public string Title
        {
            get
            {
                return TitleProperty;
            }
        }
        public int Index = -1;
        public bool Obligation;
        public bool Searchable = true;

        /// <summary>
        /// The only constructor sets all four fields, so the initial values of Index and Searchable
        /// are always replaced.
        /// </summary>
        public LPRGenericDataFieldHeader(int index, string title, bool obligatory, bool searchable)
        {
            Index = index;
            TitleProperty = title;
            Obligation = obligatory;
            Searchable = searchable;
        }
    }
}
