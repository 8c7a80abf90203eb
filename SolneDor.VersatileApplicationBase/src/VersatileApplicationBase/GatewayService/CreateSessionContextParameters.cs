/*
 * Carries the inputs for creating a session context, such as the user, token, profile, language,
 * timeout and client type, as plain mutable fields with no checks.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    internal class CreateSessionContextParameters
    {
        internal IInstallationFacade InstallationFacade;
        internal int Timeout;
        internal string Language;
        internal User UserEntity;
        internal IToken Token;
        internal string SessionID;
        internal Profile UserProfile;
        internal CLIENTTYPE Type;
    }
}
