using System;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Creates Instances of Timechecks to check if the Archive Acces is allowd.
    /// </summary>
    internal class ArchiveTimeRestrictionCheck : IArchiveTimeRestrictionCheck
    {
        private readonly IRestrictionProvider _restrictionProvider;
        private readonly ITimeService _timeService;

        /// <summary>
        /// Creates an Archivrestriction fetcher
        /// </summary>
        /// <param name="installationId">The Installation from wich to get the infos.</param>
        internal ArchiveTimeRestrictionCheck(Guid installationId)
        {
            // Starts out unrestricted; only a found installation whose auth agent is not a service
            // account swaps in the user's restriction.
            _timeService = new DefaultTimeService();
            _restrictionProvider = new NoRestrictionProvider();

            // If the installation is not found, the check permits every timestamp.
            var installation = InstallationManager.GetInstance().GetInstallation(installationId);

            if ((object)installation != null && !installation.AuthAgent.IsService)
            {
                _restrictionProvider = new UserRestrictionProvider(installation.AuthAgent);
            }
        }

        /// <summary>
        /// Creates an Archivrestriction fetcher
        /// </summary>
        /// <param name="timeService">The time to compare.</param>
        /// <param name="restrictionProvider">Thre provider to get the Restriction in Seconds.</param>
        internal ArchiveTimeRestrictionCheck(ITimeService timeService, IRestrictionProvider restrictionProvider)
        {
            _timeService = timeService;
            _restrictionProvider = restrictionProvider;
        }

        /// <summary>
        /// True when the timestamp is younger than the restriction. A restriction of 0 or less
        /// means no limit. The difference uses TimeConversion long units, so the restriction must
        /// be in those same units.
        /// </summary>
        public bool IsAllowed(long timestamp)
        {
            var restriction = _restrictionProvider.Get();

            if (restriction <= 0)
            {
                return true;
            }

            var nowLong = TimeConversion.DateTimeToLong(_timeService.Now);

            // Exactly reaching the restriction already counts as too old and denies access.
            if ((nowLong - timestamp) >= restriction)
            {
                return false;
            }

            return true;
        }
    }
}
