/*
 * Declares a source of the current user's token, user information, profile, rights checks and
 * video classification, with a switch for an alternate classification.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Provides a valid token and additional user information.
    /// </summary>
    public interface IUserInformationProvider : IDisposable
    {
        Int32 VideoClassification { get; set; }
        Boolean UseAlternateVideoClassification { get; set; }

        IToken Token { get; set; }
        UserInformation GetUserInformation();

        Boolean CheckUserRights(Int64 entityId, RightType type);

        Profile GetUserProfile();

        /// <summary>
        /// This property is set-only: it takes a callback for an invalid token and cannot be read
        /// back.
        /// </summary>
        Action TokenInvalid { set; }

        event Action EntityRestrictingChanged;
    }
}
