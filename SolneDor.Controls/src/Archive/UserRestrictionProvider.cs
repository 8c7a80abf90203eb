using SolneDor.BusinessLogic;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Restrictionprovider for users restricted views
    /// </summary>
    internal class UserRestrictionProvider : IRestrictionProvider
    {
        private readonly IAuthorizationAgent _authorizationAgent;

        /// <summary>
        /// Creates a Restriction porvider for a given Authenticatino agent
        /// </summary>
        /// <param name="authorizationAgent">The authorization agent of the current user.</param>
        internal UserRestrictionProvider(IAuthorizationAgent authorizationAgent)
        {
            _authorizationAgent = authorizationAgent;
        }

        /// <summary>
        /// Gets the restriction in seconds
        /// </summary>
        /// <returns>The restriction in seconds</returns>
        public long Get()
        {
            // Read again on each call, so changes to the user's restriction apply without
            // rebuilding the provider.
            return _authorizationAgent.GetCurrentUserArchiveRestriction();
        }
    }
}
