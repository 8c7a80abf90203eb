namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// An interface to retrieve the security settings of a client.
    /// On the V7 strategy a boolean value called 'AllowSavingOfCredentials' is present.
    /// </summary>
    public interface ISecuritySettingsHandler
    {
        #region Auto-Properties

        /// <summary>
        /// When false, the client must not store user credentials.
        /// </summary>
        bool AllowSavingOfCredentials { get; }

        #endregion
    }
}
