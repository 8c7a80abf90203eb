using System;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Enum, that decides, which mailinglist will be tested 
    /// </summary>
    public enum EMailListType
    {
        /// <summary>
        /// Used for the Alarm MailReceiver list
        /// </summary>
        Alarm,

        /// <summary>
        /// Used for the System MailReceiver list
        /// </summary>
        System,
        /// <summary>
        /// Used for the User MailReceiver list
        /// </summary>
        User
    }
}
